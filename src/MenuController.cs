/*
 * Switches menu windows on and off from button handlers and saves the name typed into the text
 * field when the join handler runs.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
    [Header("Windows")]

    [SerializeField]
    private GameObject settingsWindow = null;

    [SerializeField]
    private GameObject exitButton = null;

    [SerializeField]
    private GameObject loadingScreen = null;

    [SerializeField]
    private GameObject connectionWindow = null;

    [SerializeField]
    private GameObject playButton = null;

    [Space(20)]

    [SerializeField]
    private UIInput nameTextfield = null;

    void Start()
    {
    }

    public void OnClickJoin()
    {
        // The raw field value is saved as typed, with no trimming or fallback name.
        ServiceProvider.GetStorage().SetNewName(nameTextfield.value);
    }

    public void OnClickSettings()
    {
        // The exit button stays hidden while the settings window is open and comes back when it
        // closes.
        settingsWindow.SetActive(true);
        exitButton.SetActive(false);
    }

    public void OnClickInternetConnectionClose()
    {
        connectionWindow.SetActive(false);
    }

    public void OnClickCloseSettings()
    {
        settingsWindow.SetActive(false);
        exitButton.SetActive(true);
    }

    public void InitiateLoading()
    {
        // The loading screen stays up until DenyLoading hides it.
        loadingScreen.SetActive(true);
    }

    public void ShowConnectionWindow()
    {
        connectionWindow.SetActive(true);
    }

    /// <summary>
    /// The reason is not shown; only the loading screen is hidden.
    /// </summary>
    public void DenyLoading(string reason)
    {
        loadingScreen.SetActive(false);
    }

}
