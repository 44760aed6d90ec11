/*
 * Slides a notification panel in from the left, keeps it visible for 1.5 seconds, then slides it
 * back out. The hidden x is defaultPos.x minus 170 minus the info label's width, so wider labels
 * start further out. A new notification stops any pending hide and restarts the slide from the
 * hidden position.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class NotificationUI : MonoBehaviour
{
    [SerializeField]
    private UILabel moneyTxt = null;
    [SerializeField]
    private UILabel infoTxt = null;
    [SerializeField]
    private Transform parentObj = null;

    private Vector3 defaultPos;
    private readonly float offsetX = 170f;

    private readonly float stayTime = 1.5f;
    private readonly float animTime = 0.3f;

    private Coroutine hideNotificationCoroutine;

    void Start()
    {
        defaultPos = parentObj.localPosition;
        // The panel starts hidden; the two-argument Vector3 sets its local z to 0.
        parentObj.localPosition = new Vector3(defaultPos.x - offsetX - infoTxt.width, defaultPos.y);
    }

    public void ShowNotification(string txt, float value)
    {
        if (hideNotificationCoroutine != null)
            StopCoroutine(hideNotificationCoroutine);

        infoTxt.text = txt;

        moneyTxt.text = "$ +" + value.ToString();

        parentObj.localPosition = new Vector3(defaultPos.x - offsetX - infoTxt.width, defaultPos.y);
        parentObj.DOLocalMoveX(defaultPos.x, animTime);

        hideNotificationCoroutine = StartCoroutine(HideNotifications());
    }
    
    private IEnumerator HideNotifications()
    {
        yield return new WaitForSeconds(stayTime);
        parentObj.DOLocalMoveX(defaultPos.x - offsetX - infoTxt.width, animTime);
    }

}
