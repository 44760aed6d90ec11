/*
 * Counts down the round from a start time stored in room properties, so every client shows the
 * same remaining seconds. In Awake the master records PhotonNetwork.time together with team
 * scores, an empty health list and the lobby-visible ready flag and game type; the other clients
 * read the start time. Each frame the whole seconds left are shown and a ten-second countdown
 * sound starts once. At zero, the master asks every client once to show the end-of-game stats and
 * hides the room.
 */
using System.Collections;
using UnityEngine;

public class RoundTimer : MonoBehaviour
{
    private AudioClip audioStartCountdown;
    private AudioClip audioCountdown;

    [SerializeField]
    private UILabel roundTime = null;

    private AudioSource audioSrc;

    private string timeAttr = "RefTime";

    private float roomStartingTime;
    private float currentRoundTime;
    private float roundDuration;

    private bool roundEnding;
    private bool countdownStart;

    void Awake()
    {
        // Uses the second AudioSource on the object, so at least two must be present.
        audioSrc = GetComponents<AudioSource>()[1];  

        GlobalSettings settings = ServiceProvider.GetSettings();

        roundDuration = settings.roundTime;
        audioStartCountdown = settings.audioStartCountdown;
        audioCountdown = settings.audioCountdown;

        // Turns dispatching of incoming Photon messages back on, so property updates and RPCs
        // reach the scene.
        PhotonNetwork.isMessageQueueRunning = true;

        if (PhotonNetwork.isMasterClient)
        {
            roomStartingTime = (float)PhotonNetwork.time;

            ExitGames.Client.Photon.Hashtable attributes = new ExitGames.Client.Photon.Hashtable
            {
                {timeAttr, roomStartingTime},
                {PlayerTeam.BLUE, 0.0f },
                {PlayerTeam.RED, 0.0f },
                {AppUtils.PROPERTY_HEALTH_ATTRIBUTE, string.Empty },
                {AppUtils.PROPERTY_ROOM_READY, true },
                {AppUtils.GAME_TYPE, settings.gameType }
            };

            PhotonNetwork.room.SetCustomProperties(attributes);

            string[] lobbyAttributes = { AppUtils.PROPERTY_ROOM_READY, AppUtils.GAME_TYPE };

            // Listing these two properties in the lobby is what lets JoinRandomRoom filter on
            // them.
            PhotonNetwork.room.SetPropertiesListedInLobby(lobbyAttributes);
        }
        else
        {
            // The cast only works if the master stored the start time as a float.
            roomStartingTime = (float)PhotonNetwork.room.CustomProperties[timeAttr];
        }
    }

    void LateUpdate()
    {
        // With a 180-second round that started at 1000, a network time of 1175.6 leaves 4.4
        // seconds, shown as 4.
        float timer = roundDuration - ((float)PhotonNetwork.time - roomStartingTime);

        if (timer > 0)
        {
            currentRoundTime = (int)timer;
        }
        else
        {
            currentRoundTime = 0;

            if (PhotonNetwork.isMasterClient)
            {
                // The end-of-game RPC and the room hiding happen only once.
                if (roundEnding) return; 

                roundEnding = true;
                GetComponent<GameController>().photonView.RPC("ShowEndGameStats", PhotonTargets.All);
                PhotonNetwork.room.IsVisible = false;
            }
        }

        // The shown value stays at 10 for a whole second, so the flag keeps the sequence from
        // restarting every frame.
        if(currentRoundTime == 10 && !countdownStart)
        {
            countdownStart = true;
            audioSrc.clip = audioStartCountdown;
            audioSrc.Play();

            StartCoroutine(PlayCountdownSound());
        }

        roundTime.text = currentRoundTime.ToString();
    }

    /// <summary>
    /// After the start clip, plays the tick clip ten times, one second apart.
    /// </summary>
    private IEnumerator PlayCountdownSound()
    {
        int counter = 10;

        while (counter > 0)
        {
            yield return new WaitForSeconds(1f);
            counter--;
            audioSrc.clip = audioCountdown;
            audioSrc.Play();
        }
    }
}
