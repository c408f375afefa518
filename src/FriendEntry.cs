using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One friend row in the friends grid, filled in by FriendManager before its Start runs.
/// </summary>
public class FriendEntry : MonoBehaviour {
	public string name;
	public string uid;
	public string fbid;
	public bool isOnline;
	public Text nameLabel;
	public Image friendPic;
	public Button challengebutton;

	void Start () {
		UpdateFriend();
	}

	//sets name and button
	void UpdateFriend(){
		nameLabel.text = name;
		//controlls if friend is online
		if (!isOnline) {
			challengebutton.interactable = false;
		}else{
			challengebutton.interactable = true;
		}
		StartCoroutine(GetFBPicture ());
	}

	public IEnumerator GetFBPicture () {// function to turn our facebook id to into picture
		// An empty or missing fbid makes this request fail, and the picture stays blank or wrong.
		WWW www = new WWW ("http://graph.facebook.com/" + fbid + "/picture?width=100&height=100");
		yield return www;
		Texture2D tempPic = new Texture2D (25, 25);
		www.LoadImageIntoTexture (tempPic);
		friendPic.sprite = Sprite.Create (tempPic, new Rect(0f, 0f, tempPic.width, tempPic.height), new Vector2(0.5f, 0.5f));
	}

	public void StartChallenge(){
		List<string> challengers = new List<string> ();//creates a new challenge list
		// The challenge goes to the GameSparks player id, not the Facebook id.
		challengers.Add(uid);// its the uid of the user we would like to challenge
		Debug.Log ("challenge requested22");
		ChallengeManager.instance.ChallangeUser (challengers);//starts challenege
	}
}
