// Stand-in for NGUI (UI widgets): labels, sprites and inputs that keep their state and draw nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

public static class NGUITools
{
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }
}
