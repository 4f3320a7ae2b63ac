/*
 * Streams a YouTube video onto this object's material through its MediaPlayerCtrl, showing a
 * thumbnail while stopped. Start configures the player, subscribes to its end, error and ready
 * events, loads the video and immediately stops it, so playback waits for Play or for autoPlay
 * once the player is ready. Play and Stop swap the texture and start Scale, which mirrors the
 * local scale per axis. The playing flag, set by Play and cleared by Pause, decides which flip
 * rule Scale applies.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MediaPlayerCtrl))]
public class YoutubeStreamer : MonoBehaviour
{
  public enum enumVideoSizeType
  {
    m_360p = 360,
    m_480p = 480,
    m_720p = 720,
  }

  public enum enumVideoFlipType
  {
    Never = 0,
    Thumbnail = 1,
    Video = 2,
    Always = 3,
  }

  public string youtubeID = "pXWAsayTFTo";
  public enumVideoSizeType quality = enumVideoSizeType.m_720p;
  public bool youtubeThumbnail = true;
  public Texture2D customThumbnail;
  public bool autoPlay = false;
  public enumVideoFlipType flipX = enumVideoFlipType.Never;
  public enumVideoFlipType flipY = enumVideoFlipType.Video;

  private MediaPlayerCtrl mediaPlayer;
  private MeshRenderer meshRenderer;
  private Texture2D texBlack;
  private Texture2D texYoutube;
  private bool playing;

  void Start()
  {
    // Without the YoutubeVideo singleton no stream URL can be requested, so the component disables
    // itself and skips all setup.
    if (!YoutubeVideo.Instance)
    {
      Debug.Log("<b>Place a YoutubeStreamManager from the DollHouse menu.</b>");
      enabled = false;
      return;
    }

    texYoutube = YoutubeVideo.Instance.backgroundImage;
    // One-pixel black texture that Play puts on the material in place of the thumbnail.
    texBlack = new Texture2D(1, 1);
    texBlack.SetPixel(0, 0, Color.black);
    texBlack.Apply();

    meshRenderer = GetComponent<MeshRenderer>();
    mediaPlayer = GetComponent<MediaPlayerCtrl>();

    // The player both draws onto and resizes this same object.
    mediaPlayer.m_TargetMaterial = new GameObject[1] { gameObject };
    mediaPlayer.m_objResize = new GameObject[1] { gameObject };
    mediaPlayer.m_ScaleValue = MediaPlayerCtrl.MEDIA_SCALE.SCALE_X_TO_Y;
    mediaPlayer.m_bSupportRockchip = true;
    mediaPlayer.m_bAutoPlay = false;
    mediaPlayer.OnEnd += OnEnd;
    mediaPlayer.OnVideoError += OnError;
    mediaPlayer.OnReady += OnReady;
    SetThumbnail();
    LoadVideo();
    // Stop right after LoadVideo leaves the loaded video halted, with the thumbnail shown and the
    // scale in thumbnail orientation.
    Stop();
  }

  void OnDestroy()
  {
    // If Start returned early, mediaPlayer is null and there is nothing to unsubscribe.
    if (!mediaPlayer) return;
    mediaPlayer.OnEnd -= OnEnd;
    mediaPlayer.OnVideoError -= OnError;
    mediaPlayer.OnReady -= OnReady;
  }

  void OnEnd()
  {
    Stop();
  }

  void OnReady()
  {
    if (autoPlay) Play();
  }

  void OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR error1, MediaPlayerCtrl.MEDIAPLAYER_ERROR error2)
  {
    Stop();
    Debug.Log("<b>YoutubeStreamer Error : " + error1 + " : " + error2 + "</b>");
  }

  public MediaPlayerCtrl GetController()
  {
    return mediaPlayer;
  }

  public void Play()
  {
    mediaPlayer.Play();
    SetThumbnail(texBlack);
    StartCoroutine(Scale(true));
    playing = true;
  }

  public void Stop()
  {
    // Pause clears playing before Scale(false) runs, so Scale applies the thumbnail orientation.
    Pause();
    mediaPlayer.Stop();
    SetThumbnail();
    StartCoroutine(Scale(false));
  }

  public void Pause()
  {
    mediaPlayer.Pause();
    playing = false;
  }

  /// <summary>
  /// A texture argument is applied directly; with none, a YouTube thumbnail is fetched if
  /// youtubeThumbnail is set and no custom one exists, otherwise the custom thumbnail is applied
  /// only while not playing.
  /// </summary>
  void SetThumbnail(Texture2D tex = null)
  {
    if (tex)
    {
      meshRenderer.material.mainTexture = tex;
      return;
    }
    if (youtubeThumbnail && !customThumbnail)
      StartCoroutine(LoadThumbnail());
    else if (!playing)
      meshRenderer.material.mainTexture = customThumbnail;
  }

  void LoadVideo(string id = "")
  {
    if (string.IsNullOrEmpty(id)) id = youtubeID;
    mediaPlayer.Load(YoutubeVideo.Instance.RequestVideo(id, (int)quality));
  }

  /// <summary>
  /// On success the downloaded image becomes customThumbnail, so the following SetThumbnail call
  /// applies it instead of fetching again; on error the texture stays as it was.
  /// </summary>
  IEnumerator LoadThumbnail(bool setit = true)
  {
    WWW www = new WWW("https://img.youtube.com/vi/" + youtubeID + "/0.jpg");
    yield return www;
    if (!string.IsNullOrEmpty(www.error))
    {
      Debug.Log("<b>Problem loading video thumbnail from Youtube.</b>");
      yield break;
    }
    customThumbnail = www.texture;
    if (setit)
      SetThumbnail();
  }

  IEnumerator Scale(bool play)
  {
    // Yielding a bool only waits one frame, so the flip below follows the playing flag at that
    // point, not the play argument.
    yield return play != playing;
    Vector3 scale = transform.localScale;

    if (playing)
    {
      // Each axis ends negative in the matching state (Video while playing, Thumbnail while
      // stopped, Always in both) and positive otherwise; for example x = 2 with flipX Video
      // becomes -2 when playing and 2 again when stopped.
      if ((scale.x > 0.0f && (flipX == enumVideoFlipType.Video || flipX == enumVideoFlipType.Always))
        || (scale.x < 0.0f && (flipX == enumVideoFlipType.Thumbnail || flipX == enumVideoFlipType.Never))) scale.x *= -1.0f;
      if ((scale.y > 0.0f && (flipY == enumVideoFlipType.Video || flipY == enumVideoFlipType.Always))
        || (scale.y < 0.0f && (flipY == enumVideoFlipType.Thumbnail || flipY == enumVideoFlipType.Never))) scale.y *= -1.0f;
    }
    else
    {
      if ((scale.x > 0.0f && (flipX == enumVideoFlipType.Thumbnail || flipX == enumVideoFlipType.Always))
        || (scale.x < 0.0f && (flipX == enumVideoFlipType.Video || flipX == enumVideoFlipType.Never))) scale.x *= -1.0f;
      if ((scale.y > 0.0f && (flipY == enumVideoFlipType.Thumbnail || flipY == enumVideoFlipType.Always))
        || (scale.y < 0.0f && (flipY == enumVideoFlipType.Video || flipY == enumVideoFlipType.Never))) scale.y *= -1.0f;
    }
    transform.localScale = scale;
  }
}
