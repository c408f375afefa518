using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;

public class UserManager : MonoBehaviour {

    /// <summary>
    /// Set in Start, so it is null for any code that reads it earlier.
    /// </summary>
    public static UserManager instance;
    public string UserID;
    public string UserName;
    string facebookID;
    public Text userNameText;
    public Image profilePic;
    Sprite profileSprite;

    // Use this for initialization
    void Start ()
    {
        //Just a super quick singleton; the one kept from an earlier menu scene stays
        if (instance == null)
        {
            instance = this;
        }
	}

    public void UpdateInformation()
    {

        new AccountDetailsRequest().Send((response) =>
        {
            // Expects the account to carry an "FB" external id. A failed request changes nothing.
            if (!response.HasErrors)
            {
                UpdateGUI(response.DisplayName, response.UserId, response.ExternalIds.GetString("FB").ToString());
            }
        });
    }
    public void UpdateGUI(string name, string uid, string fbid)
    {
        Debug.Log("true");
        userNameText.text = UserName = name;
        UserID = uid;
        facebookID = fbid;
        StartCoroutine(GetFBPicture());
    }
    //We get the picture from the facebook connection
    public IEnumerator GetFBPicture()
    {
        WWW www = new WWW("http://graph.facebook.com/" + facebookID + "/picture?width=212&height=212");
        yield return www;
        // The picture of an earlier update is released first.
        if (profileSprite != null)
        {
            Destroy(profileSprite.texture);
            Destroy(profileSprite);
        }
        // The 25x25 size is a placeholder; LoadImageIntoTexture resizes the texture to the
        // downloaded image.
        Texture2D tempPic = new Texture2D(25,25);
        www.LoadImageIntoTexture(tempPic);
        profileSprite = Sprite.Create(tempPic, new Rect(0, 0, tempPic.width, tempPic.height), new Vector2(0.5f, 0.5f));
        profilePic.sprite = profileSprite;
        
    }
}
