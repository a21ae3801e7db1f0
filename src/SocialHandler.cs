/*
 * Builds share text for level and endless-mode results from the stored title, hashtag and store
 * link, and passes it to shareResultImage. That method starts a coroutine which waits for the end
 * of the frame, copies the whole screen into an RGB texture, and then destroys the texture.
 */
using UnityEngine;
using System.Collections;

public class SocialHandler : MonoBehaviour {
	
	protected string gameTitle = "Fly O'Clock";
	protected string hashtag = "#flyoclock";
	protected string rateUrl = "https://play.google.com/store/apps/details?id=com.example.flyoclock";

	// For level completion
	public void shareLevelResult(int res) {
		string caption = gameTitle;
		string content = "Just passed level " + res + " in " + hashtag + " !\nGet it here: " + rateUrl;
		this.shareResultImage(caption, content);
	}
	
	public string getRateUrl() {
		return this.rateUrl;
	}

	// For endless mode completion
	public void shareEndlessResult(int res) {
		string caption = gameTitle;
		string content = "Wow, just scored " + res + " in " + hashtag + " !\nGet it here: " + rateUrl;
		this.shareResultImage(caption, content);
	}
	
	public void shareResultImage(string caption, string mess) {
		Debug.Log("Sharing image!");
		StartCoroutine(PostScreenShot(caption, mess));
	}
	
	IEnumerator PostScreenShot(string caption, string content) {
		// The pixels are read only after the frame has finished rendering, so the copy holds the
		// complete frame.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		
		Destroy(tex);
	}
}
