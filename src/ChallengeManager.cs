/*
 * Lists and creates GameSparks challenges with short code "tafl" and shows them as UI rows.
 * GetChallengeInvites and GetRunningChallenges each clear their grid, then request up to 50
 * challenges in the RECEIVED or RUNNING state. They instantiate one prefab per challenge and fill
 * its GameInvite or RunningGame component from the response. Update later removes invite rows that
 * flag themselves as destroyable, and ChallangeUser sends new challenges to a list of user IDs.
 * Start publishes the component through the static instance field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChallengeManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static ChallengeManager instance;

    public GameObject runningPrefab;
    public GameObject runningGrid;
    public GameObject invitePrefab;
    public GameObject inviteGrid;

    public List<GameObject> runningGames = new List<GameObject>();
    public List<GameObject> gameInvites = new List<GameObject>();

    private void Start()
    {
        Debug.Log("true");
        instance = this;
    }

    /// <summary>
    /// Removes each invite row whose challenge was accepted or declined.
    /// </summary>
    private void Update()
    {
        // Walks backwards so that RemoveAt cannot shift an unchecked item into an index the loop
        // has already passed.
        for (int i = gameInvites.Count - 1; i >= 0; i--)
        {
            if (gameInvites[i].GetComponent<GameInvite>().canDestroy)
            {
                Destroy(gameInvites[i]);
                gameInvites.RemoveAt(i);
            }
        }
    }

    public void GetChallengeInvites()
    {
        for (int i = 0; i < gameInvites.Count; i++)
            Destroy(gameInvites[i]);
        gameInvites.Clear();

        // Also clears grid children the list does not track. Destroy takes effect at the end of
        // the frame, so childCount stays fixed while this loop runs and every child is reached.
        for (int i = 0; i < inviteGrid.transform.childCount; i++)
            Destroy(inviteGrid.transform.GetChild(i).gameObject);

        // The callback runs when GameSparks answers, after this method has already returned, so
        // the rows appear later.
        new GameSparks.Api.Requests.ListChallengeRequest()
            .SetShortCode("tafl")
            .SetState("RECEIVED")
            .SetEntryCount(50)
            .Send(response =>
            {
                foreach (ListChallengeResponse._Challenge challenge in response.ChallengeInstances)
                {
                    GameObject copy = Instantiate(invitePrefab);

                    copy.transform.SetParent(inviteGrid.transform, false);
                    copy.GetComponent<GameInvite>().challengeID = challenge.ChallengeId;
                    copy.GetComponent<GameInvite>().inviteName = challenge.Challenger.Name;
                    // Reads the challenger's Facebook ID from the external IDs stored under the
                    // key "FB".
                    copy.GetComponent<GameInvite>().fbid = challenge.Challenger.ExternalIds.GetString("FB");
                    copy.GetComponent<GameInvite>().expireMsg = challenge.ExpiryDate.ToString();

                    gameInvites.Add(copy);
                }
            });
    }

    public void ChallangeUser(List<string> userIds)
    {
        new GameSparks.Api.Requests.CreateChallengeRequest()
            .SetChallengeShortCode("tafl")
            .SetEndTime(DateTime.Today.AddDays(2))
            .SetUsersToChallenge(userIds)
            .SetChallengeMessage("I've Challenged you")
            .Send(response => {
            // Failures are only logged, and the caller gets no signal.
            if (response.HasErrors)
                Debug.Log(response.Errors);
                
            });
    }

    public void GetRunningChallenges()
    {
        for (int i = 0; i < runningGames.Count; i++)
            Destroy(runningGames[i]);
        runningGames.Clear();

        for (int i = 0; i < runningGrid.transform.childCount; i++)
            Destroy(runningGrid.transform.GetChild(i).gameObject);

        new GameSparks.Api.Requests.ListChallengeRequest()
            .SetShortCode("tafl")
            .SetState("RUNNING")
            .SetEntryCount(50)
            .Send(response =>
            {
                if (response.HasErrors)
                    Debug.Log(response.Errors);

                foreach (ListChallengeResponse._Challenge challenge in response.ChallengeInstances)
                {
                    GameObject copy = Instantiate(runningPrefab);

                    copy.transform.SetParent(runningGrid.transform, false);
                    copy.GetComponent<RunningGame>().challengeID = challenge.ChallengeId;
                    copy.GetComponent<RunningGame>().turnstatus = challenge.NextPlayer;
                    
                    // Names and IDs are appended in the same order, so index i in both lists
                    // refers to the same accepted player.
                    foreach(ListChallengeResponse._Challenge._PlayerDetail acceptedPlayer in challenge.Accepted) 
                    {
                        copy.GetComponent<RunningGame>().playerNames.Add(acceptedPlayer.Name);
                        copy.GetComponent<RunningGame>().playerIds.Add(acceptedPlayer.Id);
                    }
                    copy.GetComponent<RunningGame>().challengerId = challenge.Challenger.Id;

                    // The board layout comes from the challenge's script data as string lists,
                    // which are copied into arrays on the row.
                    copy.GetComponent<RunningGame>().attackerCells = challenge.ScriptData.GetStringList("attackerCells").ToArray();
                    copy.GetComponent<RunningGame>().defenderCells = challenge.ScriptData.GetStringList("defenderCells").ToArray();
                    copy.GetComponent<RunningGame>().kingCell = challenge.ScriptData.GetStringList("kingCell").ToArray();

                    Debug.Log(copy.GetComponent<RunningGame>().kingCell[0] + " king celllllllll");
                    runningGames.Add(copy);
                }
            });
    }

}
