/*
 * Loads the configured YouTube id or URL into this object's MediaPlayerCtrl at 720 on start.
 */
using UnityEngine;

public class YoutubeEasyMovieTexture : MonoBehaviour {

	public string youtubeVideoIdOrUrl;

	// Use this for initialization
	void Start () {
		LoadYoutubeInTexture();
	}

	public void LoadYoutubeInTexture(){
		GetComponent<MediaPlayerCtrl>().Load(YoutubeVideo.Instance.RequestVideo(youtubeVideoIdOrUrl, 720));
	}
}
