/*
 * One scoreboard row whose labels and team sprite UIController writes directly. SelectInfo turns
 * on the highlight object.
 */
using UnityEngine;

public class UIPlayerInfo : MonoBehaviour {
    [SerializeField]
    public GameObject selector;

    [SerializeField]
    public UISprite team;

    [SerializeField]
    public UILabel place;

    [SerializeField]
    public UILabel nickname;

    [SerializeField]
    public UILabel kills;

    [SerializeField]
    public UILabel deaths;

    public void SelectInfo()
    {
        selector.SetActive(true);
    }
}
