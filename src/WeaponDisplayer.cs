/*
 * One weapon card in the respawn window. UIController fills it through UpdatePrice,
 * UpdateAvailable and UpdateStats, then reads its toggle and pressed flag. Three progress bars
 * show damage, fire rate and range as widths scaled from values in the range 0 to 1. A closed
 * weapon gets a disabled toggle and a lock image.
 */
using UnityEngine;

public class WeaponDisplayer : MonoBehaviour {

    #region serializable fields

    [SerializeField]
    private UIButton buttonPrice;

    [SerializeField]
    private UILabel priceText;

    [SerializeField]
    private UIToggle toggle;

    [Space(20)]
    [SerializeField]
    private GameObject closeImg;

    [Space(20)]
    [SerializeField]
    private UISprite progressDamage;

    [SerializeField]
    private UISprite progressFirerate;

    [SerializeField]
    private UISprite progressRange;

    #endregion

    /// <summary>
    /// Set by the card's upgrade button, then read and cleared by UIController.OnClickUpdateWeapon.
    /// </summary>
    public bool pressed = false;

    public WeaponKey weaponKey;

    /// <summary>
    /// Width in pixels of a full progress bar.
    /// </summary>
    private readonly float maxWidth = 272f;

    public void UpdatePrice(float price)
    {
        // A price of -1 hides the price button instead of showing a number.
        if (price == -1)
        {
            buttonPrice.gameObject.SetActive(false);
        }
        else
        {
            priceText.text = price.ToString();
        }

    }
    
    public void UpdateAvailable(float value)
    {
        // Any state other than WeaponState.CLOSED enables the toggle and hides the lock image.
        if (value == WeaponState.CLOSED)
        {
            toggle.enabled = false;
            closeImg.SetActive(true);
        }
        else
        {
            toggle.enabled = true;
            closeImg.SetActive(false);
        }
    }

    public void OnClickUpdateWeapon()
    {
        pressed = true;
    }

    public void SelectWeapon()
    {
        toggle.value = true;
    }

    public bool IsTogglePressed()
    {
        return toggle.value;
    }

    public void UpdateStats(float damage , float firerate , float range)
    {
        // Widths are truncated toward zero, so 0.5 gives 136 and 0.999 gives 271.
        progressDamage.width = (int)(damage * maxWidth);
        progressFirerate.width = (int)(firerate * maxWidth);
        progressRange.width = (int)(range * maxWidth);
    }

}
