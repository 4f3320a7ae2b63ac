/*
 * Tests the video player, the YouTube streamer, the movie-texture wrapper and a store check
 * against fake media and a local web server. Minimal MP4 files are written to one temporary
 * folder, which YOUTUBE_VIDEO_DIR points to. An HTTP listener serves byte arrays from the Site
 * table, and UNITY_WWW_HOSTS points the thumbnail and API hosts at it. Each test builds a screen
 * MeshRenderer and a player through Screen or Player, then drives it and reads the screen's
 * current texture name through Shown. Steps that depend on the network poll with Until.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using VT = DRARODORVideoPlayer.enumVideoType;
using PM = DRARODORVideoPlayer.enumPlaylistMode;
using ST = MediaPlayerCtrl.MEDIAPLAYER_STATE;
using FT = YoutubeStreamer.enumVideoFlipType;

public class VideoTests : SceneTest
{
    /// <summary>
    /// Static initializers run in textual order, so the folder and the Site table exist before
    /// Serve publishes the environment variables.
    /// </summary>
    static readonly string Dir = Directory.CreateTempSubdirectory().FullName;
    static readonly Dictionary<string, byte[]> Site = new Dictionary<string, byte[]>();
    /// <summary>
    /// Hosts is assigned through Serve's out parameter within this same initializer, and is kept so
    /// tests can restore the variable after changing it.
    /// </summary>
    static readonly string Hosts, Web = Serve(out Hosts);
    MeshRenderer screen;

    // A local server answers for YouTube's hosts; YouTube videos come from a local folder.
    static string Serve(out string hosts)
    {
        // Port 0 makes the OS choose a free port. The listener is stopped straight away so that
        // HttpListener can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string at = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var web = new HttpListener();
        web.Prefixes.Add("http://" + at + "/");
        web.Start();
        // The serving thread loops forever and is marked as background, so it does not keep the
        // process alive.
        new Thread(() =>
        {
            for (; ; )
            {
                var c = web.GetContext();
                // The first Site entry whose key appears anywhere in the path and query wins; if
                // nothing matches, the reply is a 404 with an empty body.
                byte[] body = Site.Where(kv => c.Request.Url.PathAndQuery.Contains(kv.Key)).Select(kv => kv.Value).FirstOrDefault();
                c.Response.StatusCode = body == null ? 404 : 200;
                c.Response.OutputStream.Write(body ?? new byte[0]);
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("YOUTUBE_VIDEO_DIR", Dir);
        // Both the thumbnail host and the API host are mapped to this server.
        Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", hosts = "img.youtube.com=" + at + ",www.googleapis.com=" + at);
        return "http://" + at + "/";
    }

    /// <summary>
    /// Builds an ISO base media box: a 4-byte big-endian size that includes the 8-byte header, then
    /// the type and the body. Reverse turns BitConverter's little-endian bytes big-endian on a
    /// little-endian host. For example, the 8-byte ftyp body gives a size of 16.
    /// </summary>
    static byte[] Box(string type, byte[] body) => BitConverter.GetBytes(body.Length + 8).Reverse().Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();

    // A minimal MP4: ftyp, then moov with an mvhd giving the duration in milliseconds.
    static string Mp4(string name, float seconds)
    {
        var mvhd = new byte[100];
        // In a version-0 mvhd the timescale sits at byte 12 and the duration at byte 16. With a
        // timescale of 1000, a 9-second video is stored as 9000.
        BitConverter.GetBytes(1000).Reverse().ToArray().CopyTo(mvhd, 12);
        BitConverter.GetBytes((int)(seconds * 1000)).Reverse().ToArray().CopyTo(mvhd, 16);
        string path = Path.Combine(Dir, name + ".mp4");
        File.WriteAllBytes(path, Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0")).Concat(Box("moov", Box("mvhd", mvhd))).ToArray());
        return path;
    }

    static Texture2D Tex(string name) => new Texture2D(1, 1) { name = name };
    static DRARODORVideoPlayer.VideoPlayerVideo V(string video, VT type = VT.Internal) => new DRARODORVideoPlayer.VideoPlayerVideo(video, video, type);
    /// <summary>
    /// Strips the folder and extension from the texture name, so names that are paths compare by
    /// bare name. Gives an empty string when there is no texture.
    /// </summary>
    string Shown => Path.GetFileNameWithoutExtension(screen.material.mainTexture?.name ?? "");

    static void Until(Func<bool> done)
    {
        // Allows up to 300 rounds of a 5 ms sleep plus one step, roughly 1.5 s plus step time,
        // then asserts the condition.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Thread.Sleep(5);
            EngineDriver.Step();
        }
        Assert.True(done());
    }

    T Screen<T>() where T : Component
    {
        // The YoutubeVideo object supplies the textures for a bad link and for a network failure,
        // which the tests see as "bad" and "net".
        var yt = Add<YoutubeVideo>("youtube");
        yt.ytBadLink = Tex("bad");
        yt.ytNetConn = Tex("net");
        screen = Add<MeshRenderer>("screen");
        return screen.gameObject.AddComponent<T>();
    }

    DRARODORVideoPlayer Player(params DRARODORVideoPlayer.VideoPlayerVideo[] list)
    {
        var p = Screen<DRARODORVideoPlayer>();
        p.thumbnail = Tex("thumb");
        p.loadingTexture = Tex("loading");
        p.videos.AddRange(list);
        return p;
    }

    [Fact]
    public void PlayerPlaysPausesStopsAndStepsThroughEachKindOfEntry()
    {
        Site["/b.mp4"] = File.ReadAllBytes(Mp4("b", 9));
        Mp4("c_480", 9);
        // Has one entry of each kind: a local file, an online URL served at /b.mp4, a YouTube id
        // resolved to the c_480 file in Dir, and a 360p YouTube id with no file, which is expected
        // to show "bad".
        var p = Player(V(Mp4("a", 9)), V(Web + "b.mp4", VT.Online), V("c", VT.Youtube_480), V("missing", VT.Youtube_360));
        EngineDriver.Step();
        var mp = p.GetController();
        Assert.Equal("thumb", Shown);
        // Play shows the loading texture first, and the video appears two steps later; Stop
        // returns to the thumbnail.
        p.Play();
        Assert.Equal("loading", Shown);
        EngineDriver.Step(2);
        Assert.Equal("a", Shown);
        p.Pause();
        Assert.Equal(ST.PAUSED, mp.GetCurrentState());
        p.UnPause();
        Assert.Equal(ST.PLAYING, mp.GetCurrentState());
        p.Stop();
        Assert.Equal("thumb", Shown);
        foreach (string next in new[] { "b", "c_480", "bad" })
        {
            p.Next();
            EngineDriver.Step(2);
            Assert.Equal(next, Shown);
        }
        // Previous from the last entry goes back to c_480.
        p.Previous();
        EngineDriver.Step(2);
        Assert.Equal("c_480", Shown);
    }

    [Fact]
    public void PlaylistModeDecidesAtClipEndWithinAllowedLength()
    {
        // Each case lists the expected textures after the first loading texture. With
        // allowedLength 2, AllOnce stops after b and AllRepeat wraps from b back to a.
        foreach (var (mode, allowed, seen) in new[] { (PM.OneOnce, 0, "a,thumb"), (PM.AllOnce, 0, "a,loading,b,loading,c,thumb"),
            (PM.AllOnce, 2, "a,loading,b,thumb"), (PM.OneRepeat, 0, "a,loading,a,loading,a,loading"), (PM.AllRepeat, 2, "a,loading,b,loading,a,loading") })
        {
            // Each case resets the engine so that players from earlier cases are gone.
            EngineDriver.Reset();
            var p = Player(V(Mp4("a", .1f)), V(Mp4("b", .1f)), V(Mp4("c", .1f)));
            p.playlistMode = mode;
            p.allowedLength = allowed;
            EngineDriver.Step();
            p.Play();
            var shown = new List<string> { Shown };
            // Records only changes in the shown name over 50 steps, then compares the first seven.
            for (int i = 0; i < 50; i++, EngineDriver.Step())
                if (Shown != shown.Last()) shown.Add(Shown);
            Assert.Equal("loading," + seen, string.Join(",", shown.Take(7)));
        }
    }

    [Fact]
    public void PlayerFetchesThumbnailAndImportsPlaylistOrShowsWhyNot()
    {
        // The thumbnail for the current entry t1 is served. The trailing & in the playlist keys
        // keeps a key from matching a longer id that starts the same way.
        Site["/vi/t1/0.jpg"] = new byte[1];
        Site["playlistId=PL1&"] = Encoding.UTF8.GetBytes("{\"items\":[{\"snippet\":{\"title\":\"T\",\"resourceId\":{\"videoId\":\"v2\"}}}]}");
        Site["playlistId=PL0&"] = Encoding.UTF8.GetBytes("{}");
        var p = Player(V("t0", VT.Youtube_360), V("t1", VT.Youtube_480));
        p.thumbnail = null;
        p.currentVideo = 1;
        p.videoList = "PL1";
        // Importing PL1 appends its single item as a 720p YouTube entry with its title and id.
        Until(() => p.videos.Count == 3 && p.thumbnail && screen.material.mainTexture == p.thumbnail);
        Assert.Equal(("T", "v2", VT.Youtube_720), (p.videos[2].title, p.videos[2].video, p.videos[2].type));
        foreach (var (list, shown) in new[] { ("PL0", "bad"), ("PL1", "net") })
        {
            EngineDriver.Reset();
            // An empty playlist reply is expected to show "bad", and an unreachable API host to
            // show "net". The hosts variable is restored after the loop.
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", list == "PL1" ? "www.googleapis.com=nowhere.invalid" : Hosts);
            p = Player();
            p.thumbnail = null;
            p.videoList = list;
            Until(() => Shown == shown);
        }
        Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", Hosts);
    }

    [Fact]
    public void KeyAShowsVideoFullscreenAtSurfaceAspectAndKeySHidesIt()
    {
        // The fullscreen target is 1920x1200, tagged FullscreenVideo, and holds a child video
        // renderer.
        var full = new GameObject("fullscreen", typeof(RectTransform)) { tag = "FullscreenVideo" };
        ((RectTransform)full.transform).sizeDelta = new Vector2(1920, 1200);
        var video = new GameObject("video", typeof(RectTransform), typeof(MeshRenderer));
        video.transform.SetParent(full.transform);
        var p = Player(V(Mp4("a", 9)));
        // The surface aspect is 1.6 to 0.9, so fitting 1920 wide gives 1920 * 0.9 / 1.6 = 1080
        // high, which the assertion checks.
        p.transform.localScale = new Vector3(1.6f, 0.9f, 1);
        EngineDriver.Step();
        Assert.False(full.activeSelf);
        p.Play();
        // Key A is expected to show the playing video fullscreen, and key S to hide it.
        EngineDriver.KeyDown(KeyCode.A);
        EngineDriver.Step(2);
        Assert.True(full.activeSelf);
        Assert.Equal("a", Path.GetFileNameWithoutExtension(video.GetComponent<MeshRenderer>().material.mainTexture.name));
        Assert.Equal(1080, ((RectTransform)video.transform).sizeDelta.y, 2);
        EngineDriver.KeyDown(KeyCode.S);
        EngineDriver.Step();
        Assert.False(full.activeSelf);
    }

    [Fact]
    public void StreamerAutoPlaysStopsAtEndOrErrorAndFlipsAsModesSay()
    {
        Mp4("ys_360", .5f);
        Site["/vi/ys/0.jpg"] = new byte[1];
        var s = Screen<YoutubeStreamer>();
        s.youtubeID = "ys";
        s.quality = YoutubeStreamer.enumVideoSizeType.m_360p;
        s.autoPlay = true;
        // With flipX set to Thumbnail, the test expects a scale of (2, -1, 1) while the video
        // plays and (-2, 1, 1) while the thumbnail is shown.
        s.flipX = FT.Thumbnail;
        s.transform.localScale = new Vector3(2, 1, 1);
        EngineDriver.Step(3);
        Assert.Equal("ys_360", Shown);
        Assert.Equal(new Vector3(2, -1, 1), s.transform.localScale);
        // After the 0.5 s clip ends, the fetched thumbnail is shown.
        Until(() => s.customThumbnail && screen.material.mainTexture == s.customThumbnail);
        EngineDriver.Step();
        Assert.Equal(new Vector3(-2, 1, 1), s.transform.localScale);
        s.Play();
        EngineDriver.Step();
        Assert.Equal("ys_360", Shown);
        Assert.Equal(new Vector3(2, -1, 1), s.transform.localScale);
        s.Pause();
        Assert.Equal(ST.PAUSED, s.GetController().GetCurrentState());
        s.Stop();
        EngineDriver.Step();
        Assert.Same(s.customThumbnail, screen.material.mainTexture);
        Assert.Equal(new Vector3(-2, 1, 1), s.transform.localScale);

        // In the second case an id with no file leaves the controller stopped and shows the custom
        // thumbnail. flipX Always and flipY Never turn the unit scale into (-1, 1, 1).
        EngineDriver.Reset();
        s = Screen<YoutubeStreamer>();
        s.youtubeID = "none";
        s.customThumbnail = Tex("custom");
        s.autoPlay = true;
        s.flipX = FT.Always;
        s.flipY = FT.Never;
        EngineDriver.Step(3);
        Assert.Equal(ST.STOPPED, s.GetController().GetCurrentState());
        Assert.Equal("custom", Shown);
        Assert.Equal(new Vector3(-1, 1, 1), s.transform.localScale);
    }

    [Fact]
    public void MovieTexturePlaysYoutubeVideoByAddress()
    {
        Mp4("ym_720", 9);
        var m = Screen<MediaPlayerCtrl>();
        m.m_TargetMaterial = new[] { m.gameObject };
        // The address carries an extra t parameter, and the test still expects the 720p file for
        // id ym.
        m.gameObject.AddComponent<YoutubeEasyMovieTexture>().youtubeVideoIdOrUrl = "https://www.youtube.com/watch?v=ym&t=3";
        EngineDriver.Step(2);
        Assert.Equal("ym_720", Shown);
    }

    [Fact]
    public void StoreCheckRunsOnceOnFirstMessagingReport()
    {
        try
        {
            // A null answer leaves Manager.Answer as it is. Each case expects exactly one store
            // result, which shows the check ran once after the messaging report.
            foreach (var (answer, store) in new[] { (null, "not_recognized"), ("valid", "appstore"), ("android", "google"), ("amazon", "amazon") })
            {
                EngineDriver.Reset();
                if (answer != null) Manager.Answer = answer;
                Add<MessagingFirebase>("messaging");
                var stores = new List<string>();
                Add<Validation>("validation").OnValidationResponse = stores.Add;
                EngineDriver.Step(3);
                // Reports messaging success by hand; the ?. skips the call when nothing has
                // subscribed.
                MessagingFirebase.Instance.OnMessaginFirebaseResponse?.Invoke(true);
                EngineDriver.Step(3);
                Assert.Equal(new[] { store }, stores);
            }
        }
        finally
        {
            // Restored here so that later tests see this answer.
            Manager.Answer = "unpaid";
        }
    }
}
