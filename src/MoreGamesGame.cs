/*
 * One cross-promotion tile: DownloadImage loads a picture into the tile's RawImage in a coroutine,
 * and a click opens storeUrl and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MoreGamesGame : MonoBehaviour {

	[HideInInspector]
	public string storeUrl;

	private RawImage rawImage;

	void Awake(){
		rawImage = gameObject.GetComponent<RawImage> ();
	}

	public void OnClick() {

		Application.OpenURL (storeUrl);

		AnalyticsIntegration.instance.EventMoreGamesPushed(true);
	}

	public void DownloadImage(string url){
		StartCoroutine (CoDownloadImage(url));
	}


	IEnumerator CoDownloadImage(string url){

		WWW www = new WWW(url);
		yield return www;		
		// On error the tile keeps its current texture, and the request is disposed either way.
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D textureContainer = new Texture2D(110,110, TextureFormat.DXT5, false);
			www.LoadImageIntoTexture(textureContainer);
			rawImage.texture = textureContainer;
		}
		www.Dispose();
	}
}
