/*
 * Floating label for one player that shows the name, a health bar, a localized reload notice and
 * short pickup popups. PlayerController creates it, calls SetTarget, then drives it through
 * UpdateHealthValue, ShowReloading and ShowPickingSomeStuff. It moves to the target every
 * LateUpdate and destroys itself once the target is gone.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using DG.Tweening;

public class PlayerInfoFollow : MonoBehaviour 
{
    [SerializeField]
    private float popUpMessageTime;
    [SerializeField]
    private Transform healthBar;
    [SerializeField]
    private TextMesh reloadTextfield;
    [SerializeField]
    private TextMesh popUpText;

    [SerializeField]
    private Vector3 fieldOffset = new Vector3(0f, 1,0f);

    private TextMesh textUI;
    private GameObject target;

    private LanguageManager language;

    private readonly string reloadKey = "Game.Reload";

    private string playerName;
    private float popUpYcoord;

    private string reloadText;

    void Awake()
    {
        // The popup's resting height is cached so each popup can rise from it and be reset to it.
        popUpYcoord = popUpText.transform.localPosition.y;
        language = ServiceProvider.GetLanguageManager();
        language.OnChangeLanguage += OnChangeLanguage;
        // Called once directly so reloadText is set before any language change; the subscription
        // is removed in OnDestroy.
        OnChangeLanguage(language);
    }

    void OnChangeLanguage(LanguageManager languageManager)
    {
        reloadText = languageManager.GetTextValue(reloadKey);
    }

    void OnDestroy()
    {
        language.OnChangeLanguage -= OnChangeLanguage;
    }

    public void SetTarget(GameObject _target, string _name)
    {
        target = _target;
        playerName = _name;
        textUI = GetComponent<TextMesh>();
        textUI.text = playerName;
    }

    public void UpdateHealthValue(float value)
    {
        // Scales the bar by health/100, so 100 fills it and 40 gives 0.4; this expects a 100-point
        // maximum.
        healthBar.localScale = new Vector3(value * 0.01f, 1, 1);
    }

    public void ShowReloading(float time) //send from player
    {
        reloadTextfield.text = reloadText;
        reloadTextfield.gameObject.SetActive(true);
        StartCoroutine(HideReloading(time));
    }

    public void ShowPickingSomeStuff(InfoMessage messageType, float value) //show reason, value 
    {
        switch (messageType)
        {
            case InfoMessage.HEALTH:
                popUpText.text = "+ " + value + "HP";
                break;
            case InfoMessage.MONEY:
                popUpText.text = "+ $" + value;
                break;
        }

        popUpText.gameObject.SetActive(true);
        // DOTween lifts the text 0.3 units over 0.3 seconds.
        popUpText.transform.DOLocalMoveY(popUpYcoord + 0.3f, 0.3f);

        StartCoroutine(HidePopUpMessage());
    }

    IEnumerator HidePopUpMessage()
    {
        yield return new WaitForSeconds(popUpMessageTime);
        popUpText.gameObject.SetActive(false);
        // Puts the popup back at its cached height for the next message, with x at 0.
        popUpText.transform.localPosition = new Vector3(0f, popUpYcoord);
    }

    IEnumerator HideReloading(float time)
    {
        yield return new WaitForSeconds(time);
        reloadTextfield.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        // The target is a Unity object, so it tests false after the player is destroyed, which
        // removes the label as well.
        if (target)
        {
            transform.position = target.transform.position + fieldOffset;
        }
        else
        {
            Destroy(gameObject);
        }
    }

}
