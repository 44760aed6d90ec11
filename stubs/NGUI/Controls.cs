// Stand-in for NGUI (UI controls): toggles, buttons and click delegates; the host sends OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public int group;

    [SerializeField]
    private bool state;

    public bool value
    {
        get { return state; }
        // This sets the state and clears other toggles in the group, but it calls no change
        // delegates, unlike NGUI's UIToggle, which runs its onChange list.
        set
        {
            if (value && group != 0)
            {
                foreach (UIToggle other in FindObjectsOfType<UIToggle>())
                {
                    if (other != this && other.group == group)
                    {
                        other.state = false;
                    }
                }
            }
            state = value;
        }
    }

    public void OnClick()
    {
        if (enabled)
        {
            value = group != 0 || !value;
        }
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnClick()
    {
        if (enabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback call;

    public EventDelegate(Callback call)
    {
        this.call = call;
    }

    public void Execute()
    {
        call?.Invoke();
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d?.Execute();
        }
    }
}
