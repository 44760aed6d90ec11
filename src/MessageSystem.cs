/*
 * Watches a player's kill and death events and shows localized pop-ups, each paired with a money
 * bonus of the same amount. killsCounter counts kills since the last death. killsInRowCounter
 * counts kills that each came less than 10 seconds after the previous one. A streak message for 2
 * to 5 kills in a row takes priority; otherwise milestones at 1 (first blood), 3, 7, 10, 15 and 20
 * kills apply. Dispose removes the event handlers added by the constructor.
 */
using SmartLocalization;
using System;
using UnityEngine;

public class MessageSystem
{
    private PlayerInGameKDA playerStats;
    private UIController uiController;
    private LanguageManager language;
    /// <summary>
    /// These counters are floats but only hold whole numbers and are compared with exact values.
    /// </summary>
    private float killsCounter;
    private float lastKillTime;
    private float killsInRowCounter;
    /// <summary>
    /// Set once and never reset, so first blood is shown at most once per instance, even after
    /// deaths.
    /// </summary>
    private bool firstBlood;
    /// <summary>
    /// Seconds allowed between two kills for them to stay in one streak.
    /// </summary>
    private readonly float counterBetweenKills = 10f;

    private readonly string fbKey = "PopUp.FirstBlood";
    private readonly string doubleKillKey = "PopUp.DoubleKill";
    private readonly string megaKillKey = "PopUp.MegaKill";
    private readonly string ultraKillKey = "PopUp.UltraKill";
    private readonly string pentaKillKey = "PopUp.PentaKill";

    private readonly string killingSpreeKey = "PopUp.KillingSpree";
    private readonly string rampageKey = "PopUp.Rampage";
    private readonly string dominatingKey = "PopUp.Dominating";
    private readonly string unstoppableKey = "PopUp.Unstoppable";
    private readonly string godlikeKey = "PopUp.GodLike";

    private Action<float> ThrowBonusMoney;

    public MessageSystem(UIController _uiController, PlayerInGameKDA _stats, Action<float> BonusMoney)
    {
        uiController = _uiController;
        playerStats = _stats;
        ThrowBonusMoney = BonusMoney;
        language = ServiceProvider.GetLanguageManager();

        playerStats.ChangeKills += OnChangeKills;
        playerStats.ChangeDeaths += OnChangeDeaths;
    }

    /// <summary>
    /// Kills at 0, 5 and 20 seconds give: first blood; a double kill instead of a milestone; then a
    /// gap of 15 seconds, which resets the streak to 1 and shows killing spree for the third kill.
    /// </summary>
    private void OnChangeKills()
    {
        killsCounter++;

        // Zero only happens before the first kill or after a death.
        if(killsInRowCounter == 0)
        {
            killsInRowCounter = 1;
            lastKillTime = Time.realtimeSinceStartup;
            ShowKillsMessage();
        }
        else if (Time.realtimeSinceStartup - lastKillTime < counterBetweenKills)
        {
            killsInRowCounter++;

            // A streak message replaces the milestone message for the same kill; from the sixth
            // kill in a row none matches, so the milestone check runs instead.
            if (!ShowKillsInRowMessage())
            {
                ShowKillsMessage();
            }
        }
        else
        {
            killsInRowCounter = 1;
            lastKillTime = Time.realtimeSinceStartup;
            ShowKillsMessage();
        }      
           
    }

    private void ShowKillsMessage()
    {
        // Milestones restart after every death because killsCounter is reset there.
        if(killsCounter == 1 && !firstBlood)
        {
            firstBlood = true;
            uiController.ShowSystemMessage(language.GetTextValue(fbKey), 50);
            ThrowBonusMoney(50);
        }
        else if(killsCounter == 3)
        {
            uiController.ShowSystemMessage(language.GetTextValue(killingSpreeKey), 50);
            ThrowBonusMoney(50);
        }
        else if (killsCounter == 7)
        {
            uiController.ShowSystemMessage(language.GetTextValue(rampageKey), 100);
            ThrowBonusMoney(100);
        }
        else if (killsCounter == 10)
        {
            uiController.ShowSystemMessage(language.GetTextValue(dominatingKey), 150);
            ThrowBonusMoney(150);
        }
        else if (killsCounter == 15)
        {
            uiController.ShowSystemMessage(language.GetTextValue(unstoppableKey), 300);
            ThrowBonusMoney(300);
        }
        else if (killsCounter == 20)
        {
            uiController.ShowSystemMessage(language.GetTextValue(godlikeKey), 500);
            ThrowBonusMoney(500);
        }
    }

    private bool ShowKillsInRowMessage()
    {
        bool hasMessage = false;

        if (killsInRowCounter == 2)
        {
            uiController.ShowSystemMessage(language.GetTextValue(doubleKillKey), 70);
            ThrowBonusMoney(70);
            hasMessage = true;
        }
        else if (killsInRowCounter == 3)
        {
            uiController.ShowSystemMessage(language.GetTextValue(megaKillKey), 100);
            ThrowBonusMoney(100);
            hasMessage = true;
        }
        else if (killsInRowCounter == 4)
        {
            uiController.ShowSystemMessage(language.GetTextValue(ultraKillKey), 200);
            ThrowBonusMoney(200);
            hasMessage = true;
        }
        else if (killsInRowCounter == 5)
        {
            uiController.ShowSystemMessage(language.GetTextValue(pentaKillKey), 300);
            ThrowBonusMoney(300);
            hasMessage = true;
        }

        // The window is measured from the latest kill, so a streak can last as long as kills keep
        // coming within 10 seconds of each other.
        lastKillTime = Time.realtimeSinceStartup;

        return hasMessage;
    }

    private void OnChangeDeaths()
    {
        // A death ends both the streak and the milestone count.
        killsInRowCounter = 0;
        killsCounter = 0;
    }

    /// <summary>
    /// Call this before dropping the instance, or the stats events keep calling into it.
    /// </summary>
    public void Dispose()
    {
        playerStats.ChangeKills -= OnChangeKills;
        playerStats.ChangeDeaths -= OnChangeDeaths;
    }


}
