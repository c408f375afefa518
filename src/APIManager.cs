/*
 * Signs a player in to GameSparks through Facebook and turns board positions stored as text back
 * into vectors. A multiplayer click starts fbconnect, which makes sure the Facebook SDK is
 * initialised and then hands control to ConnectFacebookToGameSparks. That method asks Facebook for
 * read permissions and sends the resulting access token to GameSparks. On success it refreshes the
 * UserManager on the same object and shows OnlinePanel. DeserializeData is static and stands apart
 * from this login chain.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class APIManager : MonoBehaviour {

    public GameObject OnlinePanel;

    public RunningGame CurrentGame;


    /// <summary>
    /// Turns each "x,y" string into a Vector2 and keeps the array order, so "7,1" becomes (7, 1).
    /// An entry without a comma throws IndexOutOfRangeException. float.Parse follows the current
    /// culture's number format.
    /// </summary>
    public static Vector2[] DeserializeData(string[] serializedArray)
    {

        Vector2[] deserializedBack = new Vector2[serializedArray.Length];
        Debug.Log(serializedArray.Length + " serialized length " + deserializedBack.Length + "  deserialized length");
                
        for (int i = 0; i < deserializedBack.Length; i++)
        {
            string[] splits = serializedArray[i].Split(',');
            Vector2 serializedVal = new Vector2(float.Parse(splits[0]), float.Parse(splits[1]));
            deserializedBack[i] = serializedVal;
        }
        return deserializedBack;
    }

    void Start()
    {
        // Keeps this object alive when a new scene loads.
        DontDestroyOnLoad(this.gameObject);
        string SplitTester = "7,1";
        string[] Split = SplitTester.Split(',');
        Vector2 Deserialized = new Vector2(float.Parse(Split[0]) , float.Parse(Split[1]));
      
        Debug.Log(Deserialized);
    }

   


    public void MultiPlayerClick()
    {
        fbconnect();
    }

    /// <summary>
    /// Both branches end in ConnectFacebookToGameSparks. FB.Init calls it only once the SDK has
    /// initialised.
    /// </summary>
    private void fbconnect()
    {
        Debug.Log("Connecting Facebook With GameSparks...");
        if (!FB.IsInitialized) // connect with facebook, the FB is a facebook class
        {
            Debug.Log("Initializing Facebook...");
            FB.Init(ConnectFacebookToGameSparks, null);//activates the callback method (ConnectFacebookToGameSparks)
        }
        else // it's initialized
        {
            FB.ActivateApp(); // activeApp is a method in the unity FB sdk which handles the tracking of the app
            ConnectFacebookToGameSparks();
        }
    }

    /// <summary>
    /// If the SDK is not ready yet, this goes back through fbconnect so that initialisation happens
    /// first.
    /// </summary>
    void ConnectFacebookToGameSparks()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Logging Into Facebook...");
            List<string> permissions;
            //Send permissions
            permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");

            // The callback runs after the Facebook login attempt ends. FB.IsLoggedIn decides
            // success, not the result object.
            FB.LogInWithReadPermissions(permissions, result =>
            {
                if (FB.IsLoggedIn)
                {
                    Debug.Log("Logged In, Connecting GS via FB..");
                    // Exchanges the Facebook token for a GameSparks session. It links the Facebook
                    // identity to the current player and lets GameSparks switch to a player
                    // already linked to it.
                    new GameSparks.Api.Requests.FacebookConnectRequest()
                        .SetAccessToken(AccessToken.CurrentAccessToken.TokenString)
                        .SetDoNotLinkToCurrentPlayer(false)
                        .SetSwitchIfPossible(true)
                        .Send((fbauth_response) =>
                        {
                            if (!fbauth_response.HasErrors)
                            {
                                Debug.Log("GameSparks Authenticated With Facebook...");
                                Debug.Log(fbauth_response.DisplayName);
                                // UserManager must sit on this same GameObject. Otherwise
                                // GetComponent returns null and this call throws.
                                GetComponent<UserManager>().UpdateInformation();
                                
                                OnlinePanel.SetActive(true);
                            }
                            else
                            {
                                Debug.LogWarning(fbauth_response.Errors.JSON);
                            }
                        });
                }
                else
                {
                    Debug.LogWarning("Facebook Login Failed:" + result.Error);
                }
            });
        }
        else
        {
            fbconnect();
        }
    }



}
