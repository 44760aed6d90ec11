/*
 * Hides the listed UI objects once at start when the configured game type is DM; otherwise it
 * leaves them untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameTypeUIDisplayer : MonoBehaviour {
	[SerializeField]
	private List<GameObject> uiElements;

	private void Start () {
		if(ServiceProvider.GetSettings().gameType == AppUtils.GAME_DM)
		{
			foreach(GameObject go in uiElements)
				go.SetActive(false);
		}
	}	
}
