using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

/// <summary>
/// An incoming challenge row. Accepting or declining sets canDestroy, and the challenge manager
/// polls it to remove the row.
/// </summary>
public class GameInvite : MonoBehaviour {
	public string inviteName;
	public string expireMsg;
	public string challengeID;
	public string fbid;
	public bool canDestroy;
	public Image challengePic;
	public Text challengeName;
	public Text challengeMsg;

	// Use this for initialization
	void Start () {
		Debug.Log ("true");
		challengeName.text = inviteName;
		// expireMsg is shown exactly as given, with no date formatting.
		challengeMsg.text = "Expires on " + expireMsg;
		StartCoroutine(GetFBPicture ());
	}
  //sends a request off to the challenge manager
	public void AcceptChallenge(){
			new AcceptChallengeRequest()
				.SetChallengeInstanceId(challengeID)
				.SetMessage("Your going down!")
				.Send((response) =>{
					if(response.HasErrors){
						Debug.Log(response.Errors);
					}else{
						// Set only on success, so on error the row stays and the player can try
						// again.
						canDestroy = true;//this is used in the challenge manager as a way of using public variables
					}
				});
	}
  //sends request to challenge manager
	public void DeclineChallenge(){
		new DeclineChallengeRequest ()
			.SetChallengeInstanceId (challengeID).Send((response) =>{
				if(response.HasErrors){
					Debug.Log(response.Errors);
				}else{
					canDestroy = true;//this is used in the challenge manager as a way of using public variables
				}
			});
	}

  
  //method to retrun the users fb picture from the fbid
  //function needs to do this as this call needs to be asyncronous
	public IEnumerator GetFBPicture () {
		WWW www = new WWW ("http://graph.facebook.com/" + fbid + "/picture?width=212&height=212");
		yield return www;
		// LoadImageIntoTexture resizes the texture to the downloaded image, so the 25×25 size
		// doesn't stick.
		Texture2D tempPic = new Texture2D (25, 25);
		www.LoadImageIntoTexture (tempPic);
		challengePic.sprite = Sprite.Create (tempPic, new Rect (0f, 0f, tempPic.width, tempPic.height), new Vector2 (0.5f, 0.5f));
	}
}
