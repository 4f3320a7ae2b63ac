/*
 * Plays a list of local, online or YouTube videos on this object's mesh through the attached
 * MediaPlayerCtrl, and shows a thumbnail or status texture whenever nothing is playing. Start
 * waits for the YoutubeVideo singleton, sets up the player's target objects and its end, error and
 * ready events, and can append entries fetched from a YouTube playlist, waiting up to 3 seconds
 * for them. It then loads a thumbnail and starts autoplay if it is enabled. Play runs IPlay, which
 * loads the entry at CurrentVideo and waits up to 5 seconds before starting playback, and OnEnd
 * uses playlistMode to decide whether to repeat, advance or halt. The playing flag is shared by
 * the playback methods and SetThumbnail, which puts the thumbnail back only when playback is not
 * flagged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MediaPlayerCtrl))]
public class DRARODORVideoPlayer : MonoBehaviour
{
    /// <summary>
    /// OneRepeat replays the same entry on end, AllOnce advances until the last entry, AllRepeat
    /// advances and wraps to 0, and OneOnce stops after the entry.
    /// </summary>
    public enum enumPlaylistMode { OneOnce, OneRepeat, AllOnce, AllRepeat };
    /// <summary>
    /// Each YouTube value is 10000 plus a resolution, so LoadVideo recovers the resolution by
    /// subtracting 10000; for example, Youtube_480 becomes 480.
    /// </summary>
    public enum enumVideoType { Internal, Online = 10, Youtube_360 = 10360, Youtube_480 = 10480, Youtube_720 = 10720 }
    public enum enumVideoSizeType { m_360p = 360, m_480p = 480, m_720p = 720 }

    [System.Serializable]
    public class VideoPlayerVideo
    {
        /// <summary>
        /// Shown in logs and filled from the snippet title for playlist entries.
        /// </summary>
        public string title;
        /// <summary>
        /// A path or URL for Internal and Online entries, and a YouTube video id for the YouTube
        /// types.
        /// </summary>
        public string video;
        public enumVideoType type;

        public VideoPlayerVideo()
        {
            this.title = "";
            this.video = "";
            this.type = enumVideoType.Internal;
        }

        public VideoPlayerVideo(string _title, string _video, enumVideoType _type)
        {
            title = _title;
            video = _video;
            type = _type;
        }
    }

    [Header("Videos")]
    public List<VideoPlayerVideo> videos = new List<VideoPlayerVideo>();

    [Header("Youtube Playlist")]
    public string videoList;
    [Tooltip("Leave this to zero for unresticted list length.")]
    public int allowedLength = 0;
    public int currentVideo = 0;
    
    /// <summary>
    /// JsonUtility fills these classes by matching field names to the playlistItems JSON keys, so
    /// renaming a field leaves it unset.
    /// </summary>
    [System.Serializable]
    public class YTData
    {
        public string kind;
        public YTItem[] items;
    }
    [System.Serializable]
    public class YTItem
    {
        public YTSnippet snippet;
    }
    [System.Serializable]
    public class YTSnippet
    {
        public YTSnipetResource resourceId;
        public string title;
    }
    [System.Serializable]
    public class YTSnipetResource
    {
        public string videoId;
    }

    [SerializeField]
    public int CurrentVideo
    {
        get
        {
            // The effective length is allowedLength only when it lies between 1 and Count minus 1.
            // For example, allowedLength 3 with 5 videos gives 3, while 0 or 8 gives 5.
            int len = (allowedLength < videos.Count && allowedLength > 0) ? allowedLength : videos.Count;
            // Clamps the stored index on read: with a length of 3, index 4 becomes 0 under
            // AllRepeat and 2 otherwise. On an empty list outside AllRepeat, it becomes -1.
            if (currentVideo < 0)
            {
                currentVideo = 0;
            }
            else if (currentVideo >= len)
            {
                if (playlistMode == enumPlaylistMode.AllRepeat)
                {
                    currentVideo = 0;
                }
                else {
                    currentVideo = len - 1;
                }
            }

            return currentVideo;
        }
        set
        {
            // Uses the same range rule as the getter, so Next's increment past the end wraps to 0
            // under AllRepeat and otherwise stays on the last entry.
            int len = (allowedLength < videos.Count && allowedLength > 0) ? allowedLength : videos.Count;
            if (value < 0)
            {
                value = 0;
            }
            else if (value >= len)
            {
                if (playlistMode == enumPlaylistMode.AllRepeat)
                {
                    value = 0;
                }
                else
                {
                    value = len - 1;
                }
            }
            currentVideo = value;
        }
    }

    public Texture2D thumbnail;
    public Texture2D loadingTexture;

    [Header("Play Settings")]
    public bool autoPlay;
    public enumPlaylistMode playlistMode;

    [Header("Debug")]
    [Tooltip("If video playback crashes in the Editor, check this.")]
    [SerializeField]
    private bool safePlay;

    private MediaPlayerCtrl mediaPlayer;
    private MeshRenderer meshRenderer;

    private Texture2D texBlack;
    private Texture2D texSafePlay;
    private bool playing;
    private bool getThumbnail;

    private bool gettingYTlist;
    private RectTransform fullscreenBG;
    private RectTransform fullscreenVideo;
    private float ratio;

    private bool flipThumb;
    private bool flipVideo;
    private Vector3 normalScale;
    private Vector3 flippedScale;

    IEnumerator Start()
    {
        // Without the YoutubeVideo singleton the component disables itself before mediaPlayer is
        // assigned, which is why OnDestroy checks for null.
        if (!YoutubeVideo.Instance)
        {
            Debug.Log("<b>Place a YoutubeStreamManager from the DollHouse menu.</b>");
            enabled = false;
            yield break;
        }

        normalScale = transform.localScale;
        // Negating only y gives a vertically mirrored scale, which SetThumbnail and IPlay select
        // with flipThumb and flipVideo.
        flippedScale = new Vector3(normalScale.x, -normalScale.y, normalScale.z);

        texBlack = new Texture2D(1, 1);
        texBlack.SetPixel(0, 0, Color.black);
        texBlack.Apply();

        if (loadingTexture == null)
        {
            loadingTexture = new Texture2D(1, 1);
            loadingTexture.SetPixel(0, 0, Color.black);
            loadingTexture.Apply();
        }

        texSafePlay = YoutubeVideo.Instance.backgroundImage;

        if (!texSafePlay)
        {
            texSafePlay = new Texture2D(1, 1);
            texSafePlay.SetPixel(0, 0, new Color(0.5f, 0, 0));
            texSafePlay.Apply();
        }

        // The tagged object is expected to carry a RectTransform whose first child is the video
        // panel, and the same child later becomes a second render target.
        GameObject fullscreenGO = GameObject.FindGameObjectWithTag("FullscreenVideo");
        if (fullscreenGO)
        {
            fullscreenBG = fullscreenGO.GetComponent<RectTransform>();
            fullscreenVideo = fullscreenGO.transform.GetChild(0).GetComponent<RectTransform>();
        }
        else Debug.Log("### No Fullscreen Gameobject Found!");

        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.material.shader = Shader.Find("Unlit/Texture");

        mediaPlayer = GetComponent<MediaPlayerCtrl>();
        MeshFilter filter = GetComponent<MeshFilter>();

        if (filter == null)
        {
            MonoBehaviour.print("### YoutubePlayer ERROR: No meshfilter found or generated for " + gameObject.name);
        }

        if (fullscreenBG == null)
        {
            mediaPlayer.m_TargetMaterial = new GameObject[] { gameObject };
        }
        else {
            Transform mesh = fullscreenBG.transform.GetChild(0);
            // With a fullscreen panel present, the video is drawn both here and on the panel's
            // child, and the panel starts hidden until FullScreen(true).
            mediaPlayer.m_TargetMaterial = new GameObject[] { gameObject, mesh.gameObject };
            fullscreenBG.gameObject.SetActive(false);
        }

        mediaPlayer.m_objResize = new GameObject[] { gameObject };
        mediaPlayer.m_ScaleValue = MediaPlayerCtrl.MEDIA_SCALE.SCALE_X_TO_Y;
        mediaPlayer.m_bSupportRockchip = true;
        // Autoplay is handled by this component after the playlist wait, not by the controller.
        mediaPlayer.m_bAutoPlay = false;

        mediaPlayer.OnEnd += OnEnd;
        mediaPlayer.OnVideoError += OnError;
        mediaPlayer.OnReady += OnReady;

        // FORCE AWAKE
        mediaPlayer.AwakeMe();

        float timer = Time.time + 3.0f;

        if (!string.IsNullOrEmpty(videoList))
        {
            // StartCoroutine runs GetYTList up to its first yield, so gettingYTlist is already
            // true when the wait loop below first checks it.
            StartCoroutine(GetYTList(videoList));
        }

        // Waits up to 3 seconds for the playlist request, so that the thumbnail and autoPlay
        // can use the fetched videos already in the list.
        while (gettingYTlist)
        {
            if (Time.time > timer)
            {
                Debug.LogError("### YoutubePlayer ERROR: Couldn't load youtube playlist.");
                break;
            }
            yield return null;
        }

        StartCoroutine(LoadThumbnail());

        // Stop resets the playing flag and shows the thumbnail before any autoplay.
        Stop();

        if (autoPlay && videos.Count > 0)
        {
            Play();
        }

        yield break;
    }

    // Force removal of delegates
    void OnDestroy()
    {
        if (!mediaPlayer) return;
        mediaPlayer.OnEnd -= OnEnd;
        mediaPlayer.OnVideoError -= OnError;
        mediaPlayer.OnReady -= OnReady;
    }

    #region Event Handlers
    void OnEnd()
    {
        Stop();
        switch (playlistMode)
        {
            case enumPlaylistMode.OneRepeat:
                Play();
                break;
            case enumPlaylistMode.AllOnce:
            case enumPlaylistMode.AllRepeat:
                // Under AllOnce, playback halts once the index reaches the effective length minus
                // 1. Under AllRepeat, Next increments and the setter wraps the index to 0.
                if (playlistMode == enumPlaylistMode.AllOnce && CurrentVideo >= ((allowedLength < videos.Count && allowedLength > 0) ? allowedLength : videos.Count) - 1)
                {
                    break;
                }
                else {
                    Next();
                }
                break;
            default:
                break;
        }
    }

    void OnReady()
    {
    }

    // On Video Error
    void OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR error1, MediaPlayerCtrl.MEDIAPLAYER_ERROR error2)
    {
        Stop();
        getThumbnail = false;
        // Clearing getThumbnail and passing an explicit texture makes the bad-link image replace
        // whatever was shown.
        SetThumbnail(YoutubeVideo.Instance.ytBadLink);
        MonoBehaviour.print("### YoutubePlayer ERROR: " + error1 + " : " + error2);
    }
    #endregion

    // Get this media player controller
    public MediaPlayerCtrl GetController()
    {
        return mediaPlayer;
    }

    // Play the video
    public void Play()
    {
        StartCoroutine(IPlay());
    }

    IEnumerator IPlay()
    {
        float timer = Time.time + 5f;
        // The loading texture stays visible if the player never becomes READY, because the early
        // exit below does not restore the thumbnail.
        SetThumbnail(loadingTexture);

        LoadVideo();
        // Polls once per frame for up to 5 seconds while the controller reports NOT_READY.
        while (mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
        {
            if (Time.time > timer) break;
            yield return null;
        }

        if (mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
        {
            yield break;
        }

        transform.localScale = flipVideo ? flippedScale : normalScale;

        mediaPlayer.Play();
        // Waits at most one extra frame and then marks playing whether or not the state has
        // changed.
        if (mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
        {
            yield return null;
        }

        MonoBehaviour.print("PLAYING VIDEO " + videos[CurrentVideo].title);
        playing = true;
    }

    // Stop playback of video
    public void Stop()
    {
        playing = false;
        // playing is cleared before SetThumbnail, which would otherwise skip restoring the
        // thumbnail.
        mediaPlayer.Stop();
        SetThumbnail();
    }

    // Pause playback
    public void Pause()
    {
        mediaPlayer.Pause();
        playing = false;
    }

    // Resume palyback
    public void UnPause()
    {
        mediaPlayer.Play();
        playing = true;
    }

    // Play next video
    public void Next(bool play = true)
    {
        Stop();
        CurrentVideo++;
        if (play) Play();
    }

    // Play previous video
    public void Previous(bool play = true)
    {
        Stop();
        // Reads the raw field, so from index 0 the index wraps to the last entry of the effective
        // length in every playlist mode.
        if (currentVideo > 0)
        {
            CurrentVideo--;
        }
        else
        {
            currentVideo = ((allowedLength < videos.Count && allowedLength > 0) ? allowedLength : videos.Count) - 1;
        }
        if (play) Play();
    }

    // Set the thumbnail of the video player when no video is playing
    void SetThumbnail(Texture2D tex = null)
    {
        transform.localScale = flipThumb ? flippedScale : normalScale;

        // An explicit texture is always applied. With no argument, the thumbnail is shown only if
        // one exists and nothing is flagged as playing.
        if (tex)
        {
            meshRenderer.material.mainTexture = tex;
            return;
        }

        if (!thumbnail) return;
        if (playing) return;

        meshRenderer.material.mainTexture = thumbnail;
    }

    // Load new video clip into this player (VideoPlayer.Path given the youtube info)
    void LoadVideo(VideoPlayerVideo vp_video = null)
    {
        if (vp_video == null)
        {
            vp_video = videos[CurrentVideo];
        }

        MonoBehaviour.print(vp_video.title);

        // The branch is chosen by the entry at CurrentVideo even when a different vp_video is
        // passed in.
        switch (videos[CurrentVideo].type)
        {
            case enumVideoType.Internal:
                mediaPlayer.Load(vp_video.video);
                break;
            case enumVideoType.Online:
                mediaPlayer.Load(vp_video.video);
                break;
            case enumVideoType.Youtube_360:
            case enumVideoType.Youtube_480:
            case enumVideoType.Youtube_720:
                mediaPlayer.Load(YoutubeVideo.Instance.RequestVideo(
                    vp_video.video, (int)vp_video.type - 10000));
                break;
        }
    }

    // Load the thumbnail nail if none has been set, and youtube videos are in the playlist
    IEnumerator LoadThumbnail()
    {
        if (!thumbnail && videos.Count > 0)
        {
            string yt = string.Empty;
            for (int i = 0; i < videos.Count; i++)
            {
                // Internal + 10000 is 10000, so only the YouTube types match, and only at the
                // current index.
                if (videos[i].type > enumVideoType.Internal + 10000 && i == currentVideo)
                {
                    yt = videos[i].video;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(yt))
            {
                // Fetches the YouTube preview image for that video id and then applies it through
                // SetThumbnail.
                WWW www = new WWW("https://img.youtube.com/vi/" + yt + "/0.jpg");
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("<b>Problem loading video thumbnail from Youtube.</b>");
                    yield break;
                }
                else
                {
                    thumbnail = www.texture;
                    SetThumbnail();
                }
            }
        }
    }

    // Get a youtube playlist, adding all the valid videos to the playlist
    IEnumerator GetYTList(string listID)
    {
        gettingYTlist = true;

        string clientKey = "YOUR_YOUTUBE_API_KEY";
        // A single request returns at most 50 playlist items, and no further pages are requested.
        WWW www = new WWW("https://www.googleapis.com/youtube/v3/playlistItems?part=snippet&maxResults=50&" +
            "playlistId=" + listID + "&key=" + clientKey);

        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            // A resolve failure shows the network-connection texture, while other request errors
            // only clear the flag. Every exit path clears gettingYTlist so that Start's wait ends.
            if (www.error.Contains("resolve"))
            {
                SetThumbnail(YoutubeVideo.Instance.ytNetConn);
            }
            gettingYTlist = false;
            yield break;
        }

        YTData ytList = JsonUtility.FromJson<YTData>(www.text);
        if (ytList == null || ytList.items == null)
        {
            SetThumbnail(YoutubeVideo.Instance.ytBadLink);
            gettingYTlist = false;
            yield break;
        }

        foreach (YTItem item in ytList.items)
        {
            // Every fetched item is appended after the inspector entries as a 720 YouTube entry.
            videos.Add(new VideoPlayerVideo(item.snippet.title, item.snippet.resourceId.videoId, enumVideoType.Youtube_720));
        }

        gettingYTlist = false;

        yield break;
    }

    // Draws the video in fullscreen
    public void FullScreen(bool fullScreen)
    {
        if (!fullscreenBG) return;
        if (fullScreen)
        {
            // Keeps the mesh's aspect ratio in the panel. For example, a scale of (4, 2, 1) gives
            // 0.5, so a panel 1920 wide gets a video 960 high.
            ratio = transform.localScale.y / transform.localScale.x;
            fullscreenVideo.sizeDelta = new Vector2(fullscreenBG.rect.width, fullscreenBG.rect.width * ratio);
        }
        fullscreenBG.gameObject.SetActive(fullScreen);
    }

    void Update()
    {
        // The A key enters fullscreen and the S key leaves it. Both do nothing when no tagged
        // panel was found.
        if (Input.GetKeyDown(KeyCode.A))
        {
            FullScreen(true);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            FullScreen(false);
        }
    }
}
