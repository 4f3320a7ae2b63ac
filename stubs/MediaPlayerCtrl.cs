// Stand-in for EasyMovieTexture's MediaPlayerCtrl (the video texture plugin): a renderer that plays a clip for its length.
using System;
using System.IO;
using System.Net.Http;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_UNKNOWN, MEDIA_ERROR_IO, MEDIA_ERROR_MALFORMED }
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }
    public enum MEDIA_SCALE { SCALE_X_TO_Y }

    public GameObject[] m_TargetMaterial;
    public GameObject[] m_objResize;
    public MEDIA_SCALE m_ScaleValue;
    public bool m_bSupportRockchip;
    public bool m_bAutoPlay = true;

    public delegate void VideoEnd();
    public delegate void VideoReady();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);
    public VideoEnd OnEnd;
    public VideoReady OnReady;
    public VideoError OnVideoError;

    MEDIAPLAYER_STATE state;
    MEDIAPLAYER_ERROR? loadError;
    bool loading, loaded;
    float length, position;
    Texture2D videoTexture;

    void Awake() { AwakeMe(); }

    public void AwakeMe()
    {
        state = MEDIAPLAYER_STATE.NOT_READY;
        loading = loaded = false;
        // The texture stays blank because no frame is ever decoded, unlike the plugin, which draws
        // the video into it.
        videoTexture = new Texture2D(1, 1);
    }

    public MEDIAPLAYER_STATE GetCurrentState() { return state; }

    // The source is read at once; READY or ERROR follows on the next frame, as the plugin reports it.
    public void Load(string pathOrUrl)
    {
        state = MEDIAPLAYER_STATE.NOT_READY;
        loaded = false;
        loading = true;
        position = 0;
        videoTexture.name = pathOrUrl;
        loadError = ReadLength(pathOrUrl);
    }

    MEDIAPLAYER_ERROR? ReadLength(string src)
    {
        string file = src.StartsWith("file://") ? new Uri(src).LocalPath : src, temp = null;
        try
        {
            if (src.StartsWith("http://") || src.StartsWith("https://"))
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    byte[] data = client.GetByteArrayAsync(src).GetAwaiter().GetResult();
                    file = temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(new Uri(src).AbsolutePath));
                    File.WriteAllBytes(temp, data);
                }
            }
            if (!File.Exists(file)) return MEDIAPLAYER_ERROR.MEDIA_ERROR_IO;
            using (TagLib.File clip = TagLib.File.Create(file)) length = (float)clip.Properties.Duration.TotalSeconds;
            return null;
        }
        catch (Exception e) { return e is TagLib.CorruptFileException || e is TagLib.UnsupportedFormatException ? MEDIAPLAYER_ERROR.MEDIA_ERROR_MALFORMED : MEDIAPLAYER_ERROR.MEDIA_ERROR_IO; }
        finally { if (temp != null) File.Delete(temp); }
    }

    public void Play()
    {
        if (!loaded) return;
        if (state != MEDIAPLAYER_STATE.PAUSED) position = 0;
        state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        state = MEDIAPLAYER_STATE.STOPPED;
        position = 0;
    }

    void Update()
    {
        if (loading)
        {
            loading = false;
            if (loadError != null)
            {
                state = MEDIAPLAYER_STATE.ERROR;
                if (OnVideoError != null) OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, loadError.Value);
                return;
            }
            loaded = true;
            if (state == MEDIAPLAYER_STATE.NOT_READY) state = MEDIAPLAYER_STATE.READY;
            if (OnReady != null) OnReady();
            if (m_bAutoPlay) Play();
            return;
        }
        if (state != MEDIAPLAYER_STATE.PLAYING) return;
        if (m_TargetMaterial != null)
            foreach (GameObject target in m_TargetMaterial) target.GetComponent<MeshRenderer>().material.mainTexture = videoTexture;
        // Playing only counts frame time against the length read at Load; END comes with no
        // picture drawn.
        position += Time.deltaTime;
        if (position < length) return;
        state = MEDIAPLAYER_STATE.END;
        if (OnEnd != null) OnEnd();
    }
}
