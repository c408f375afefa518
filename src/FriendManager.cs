using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class FriendManager : MonoBehaviour {
	public GameObject friendEntryPrefab;
	public GameObject friendsgrid;
	public List<GameObject> friends = new List<GameObject> ();

	/// <summary>
	/// Rebuilds the friends grid from the GameSparks friend list.
	/// </summary>
	public void GetFriends(){
		Debug.Log ("true");
    //deletes all in the grid as well as the list
		for (int i = 0; i < friends.Count; i++) {
			Destroy (friends [i]);
		}
		friends.Clear();
		// Also removes grid children that aren't in the list, so no rows are left over from the
		// scene.
		for (int i = 0; i < friendsgrid.transform.childCount; i++) {
			Destroy (friendsgrid.transform.GetChild(i).gameObject);
		}
    //starts with a blank list of friends
		new ListGameFriendsRequest ().Send ((response) => {
			// A failed request leaves the grid empty.
			if (response.HasErrors) {
				return;
			}
      //creates a new friend and pupulates all their details such as the fbid
      //adds the friends to both the list and the grid
			foreach (var friend in response.Friends) {
				Debug.Log(friend.DisplayName);
				GameObject myEntry = Instantiate(friendEntryPrefab);
				myEntry.transform.SetParent(friendsgrid.transform,false);
				myEntry.GetComponent<FriendEntry>().name = friend.DisplayName;
				myEntry.GetComponent<FriendEntry>().uid = friend.Id;
				// Assumes every friend has a Facebook external id and an Online value; a friend
				// without them throws here.
				myEntry.GetComponent<FriendEntry>().fbid = friend.ExternalIds.GetString("FB").ToString();
				myEntry.GetComponent<FriendEntry>().isOnline= friend.Online.Value;
				friends.Add(myEntry);
			}
		});
	}
}
