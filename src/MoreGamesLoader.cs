/*
 * Fetches a two-item promotion list from a web service and shows the more-games group only on the
 * scene named SceneToShow. Awake hides the group and, when a network is reachable, posts the game
 * name and platform. WaitForRequest parses the JSON reply, hands each item's image and store URLs
 * to game1 and game2, and sets shouldShow. OnLevelWasLoaded hides the group on other scenes and
 * shows it again on that scene if shouldShow is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using SimpleJSON;

public class MoreGamesLoader: MonoBehaviour {

	private const string webServiceURL = "http://dordalix.example/wsgames/moregames/moregames.php";
	private const string gameName = "MotoRacerTraffic";
	private const string platform = "android";

	public GameObject groupMoreGames;

	public MoreGamesGame game1;
	public MoreGamesGame game2;

	private bool shouldShow;

	public string SceneToShow = "Title";

	void Awake () {


		if (groupMoreGames != null) {

			groupMoreGames.SetActive (false);

			shouldShow = false;


			if (Application.internetReachability != NetworkReachability.NotReachable) {
				
				WWWForm form = new WWWForm ();
				form.AddField ("gameName",gameName);
				form.AddField ("platform",platform);

				WWW www = new WWW (webServiceURL, form);
				StartCoroutine (WaitForRequest (www));
			}
		}

	}

	void OnLevelWasLoaded(int level){
		
		if(groupMoreGames != null)
		{
			// Names compare case-insensitively, so a scene called title matches the default Title.
			if (SceneManager.GetActiveScene ().name.ToUpper () != SceneToShow.ToUpper ())
			{
				groupMoreGames.SetActive (false);
			}else if (shouldShow)
			{
				groupMoreGames.SetActive (true);
			}			
		}
	}

	IEnumerator WaitForRequest(WWW www) {

		yield return www;
		if (string.IsNullOrEmpty (www.error)) {

			//success
			var resultJson = www.text;
			var json = JSON.Parse(resultJson);

			// Items are read by position, with item 0 going to game1 and item 1 to game2.
			if(json != null)
			{
				groupMoreGames.SetActive (true);
				shouldShow = true;

				//first json item
				string stringImageUrl1 = json[0]["imageUrl"].Value;
				string stringStoreUrl1 = json[0]["storeUrl"].Value;

				game1.DownloadImage (stringImageUrl1);
				game1.storeUrl = stringStoreUrl1;

				//second json item
				string stringImageUrl2 = json[1]["imageUrl"].Value;
				string stringStoreUrl2 = json[1]["storeUrl"].Value;

				game2.DownloadImage (stringImageUrl2);
				game2.storeUrl = stringStoreUrl2;

			}
		}else{
			//error
			groupMoreGames.SetActive (false);
			shouldShow = false;
		}

		//fix leak memory
		www.Dispose();
		www = null;
	}
}
