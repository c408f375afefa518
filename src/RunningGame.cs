/*
 * Holds one listed challenge, with its ids, whose turn it is, the serialized attacker, defender
 * and king layouts and the two players. Start fills the labels and enables play only on the local
 * user's turn. StartGame hands this object to the APIManager, keeps that manager alive across the
 * scene change and sets GameMode 3, so the board reads its layouts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RunningGame : MonoBehaviour {

    public string challengeID, turnstatus, challengerId;
    public string[] attackerCells, defenderCells, kingCell;
    public string DefenderID, AttackerID;
    public Button playButton;
    public Text challengeLabel, statusLabel;
    public List<string> playerNames = new List<string>();
    public List<string> playerIds = new List<string>();
    void Start()
    {
        //Just prints
        challengeLabel.text = playerNames[0].Split(' ')[0] + " vs " + playerNames[1].Split(' ')[0];
        // The challenger becomes the attacker and any other id becomes the defender.
        foreach (string playerId in playerIds)
        {
            if (playerId == challengerId)
                AttackerID = playerId;
            else
                DefenderID = playerId;
        }

        // The turn field holds the id of the player whose turn it is. It is compared with the
        // signed-in user's id.
        if (turnstatus == UserManager.instance.UserID)
        {
            playButton.interactable = true;
            statusLabel.text = "Your turn";
        }
        else
        {
            for (int i = 0; i < playerIds.Count; i++)
            {
                if (playerIds[i] == turnstatus)
                {
                    playButton.interactable = false;
                    // Only the first word of the name is shown, so "Ann Lee" gives "Ann's turn!".
                    statusLabel.text = playerNames[i].Split(' ')[0] + "'s turn!";
                }
            }
        }

    }

    public void StartGame()
    {
        //Start the game between these two based off of the games we retrieved.
        GameObject.FindWithTag("APIManager").GetComponent<APIManager>().CurrentGame = this;
        // The manager is detached from its parent first, because DontDestroyOnLoad keeps only root
        // objects.
        GameObject.FindWithTag("APIManager").transform.parent = null;
        DontDestroyOnLoad(GameObject.FindWithTag("APIManager"));
        FGLEnhance.ShowInterstitialAd("default");
        PlayerPrefs.SetInt("GameMode", 3);
        SceneManager.LoadScene(1);

    }
}
