/*
 * Shows the stored kills, deaths, wins and draws in four labels; UpdateScoreFields is only called
 * from Awake, so the labels are filled once.
 */
using UnityEngine;

public class PlayerProfile : MonoBehaviour
{
    [SerializeField]
    private UILabel killsTextField = null;
    [SerializeField]
    private UILabel deathsTextField = null;
    [SerializeField]
    private UILabel winsTextField = null;
    [SerializeField]
    private UILabel drawsTextField = null;

    private LocalDataController storage;

    void Awake()
    {
        storage = ServiceProvider.GetStorage();
        UpdateScoreFields();
    }

    void UpdateScoreFields()
    {
        killsTextField.text = storage.GetKills().ToString();
        deathsTextField.text = storage.GetDeaths().ToString();
        winsTextField.text = storage.GetWins().ToString();
        drawsTextField.text = storage.GetDraws().ToString();
    }

}
