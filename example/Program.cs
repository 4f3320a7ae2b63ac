// The host's part for one room of the fire station: builds the scene in code as a Unity scene would hold it,
// steps the frames, taps and drags as a player would, and prints what the scripts changed after each step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Zalmera;
using D = UnityEngine.EngineDriver;

/// <summary>
/// Builds the room, registers a reader for each value to print, then runs a fixed script of taps,
/// drags and waits through EngineDriver, reporting after each step only what changed.
/// </summary>
static class Program
{
    /// <summary>
    /// Named readers kept in registration order, so Show prints them in the order of the Watch
    /// calls.
    /// </summary>
    static readonly List<KeyValuePair<string, Func<object>>> watched = new List<KeyValuePair<string, Func<object>>>();
    /// <summary>
    /// The last text printed for each watched name; a value is printed again only when its text
    /// differs from this.
    /// </summary>
    static readonly Dictionary<string, string> seen = new Dictionary<string, string>();
    static SoundManager sound;

    /// <summary>
    /// Creates a named object under parent (null keeps it at the root) at local position (x, y, 0).
    /// </summary>
    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // Parenting comes first so that the position set next is relative to the parent, not the
        // world.
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component => Go(name, parent, x, y).AddComponent<T>();

    /// <summary>
    /// Builds a root object with a box collider and a PickController, which PickController.At needs
    /// in order to find it.
    /// </summary>
    static T Tappable<T>(string name, float x, float y) where T : Component
    {
        var go = Go(name, null, x, y);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<PickController>();
        // Reuses a component just added when T is one of them, so Tappable<PickController> returns
        // the same PickController rather than a second one.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// An 8x8 sprite pivoted at its centre; Read prints sprites by this name.
    /// </summary>
    static Sprite Img(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// Adds the clip to the sound manager's list, so sound must already be set, as Main does before
    /// its first Clip call; 1000 samples at 1000 Hz make it one second long.
    /// </summary>
    static AudioClip Clip(string name)
    {
        AudioClip c = AudioClip.Create(name, 1000, 1, 1000, false);
        sound.clips.Add(c);
        return c;
    }

    /// <summary>
    /// Builds an MP4 box: a 4-byte big-endian size that counts the 8-byte header, then the 4-letter
    /// type, then the body; a 100-byte body gives size 108. Reverse turns BitConverter's
    /// little-endian bytes into big-endian.
    /// </summary>
    static byte[] Box(string type, byte[] body) => BitConverter.GetBytes(body.Length + 8).Reverse().Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();

    /// <summary>
    /// Writes a minimal MP4 (an ftyp box and a moov holding an mvhd) to the temp folder and returns
    /// its path, overwriting any earlier copy.
    /// </summary>
    static string BlankVideo()
    {
        var mvhd = new byte[100];
        // In a version-0 mvhd these offsets hold the timescale and the duration, so 1000 units at
        // 1000 per second make a one-second film.
        BitConverter.GetBytes(1000).Reverse().ToArray().CopyTo(mvhd, 12);
        BitConverter.GetBytes(1000).Reverse().ToArray().CopyTo(mvhd, 16);
        string path = Path.Combine(Path.GetTempPath(), "station-film.mp4");
        File.WriteAllBytes(path, Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0")).Concat(Box("moov", Box("mvhd", mvhd))).ToArray());
        return path;
    }

    static void Watch(string name, Func<object> read) => watched.Add(new KeyValuePair<string, Func<object>>(name, read));

    /// <summary>
    /// Formats a value for printing: floats with up to two decimals (1.234 gives 1.23, 0.5 gives
    /// 0.5), vectors as (x, y), Unity objects by name or "-" when they test false, and null as "-".
    /// </summary>
    static string Read(Func<object> read)
    {
        object v = read();
        return v is float f ? f.ToString("0.##") : v is Vector3 p ? $"({p.x:0.##}, {p.y:0.##})" : v is UnityEngine.Object o ? (o ? o.name : "-") : v?.ToString() ?? "-";
    }

    /// <summary>
    /// Prints the heading, runs the step, prints the game time, then lists each watch whose text
    /// changed, as "was -&gt; now", or as its first value the first time it is read.
    /// </summary>
    static void Show(string what, Action act)
    {
        Console.WriteLine("> " + what);
        act();
        Console.WriteLine($"  at {Time.time:0.00} s:");
        foreach (var w in watched)
        {
            string now = Read(w.Value);
            // An unchanged value is skipped, so quiet steps print only the time.
            if (seen.TryGetValue(w.Key, out string was) && was == now) continue;
            Console.WriteLine(was == null ? $"    {w.Key}: {now}" : $"    {w.Key}: {was} -> {now}");
            seen[w.Key] = now;
        }
    }

    /// <summary>
    /// Returns 0 when EngineDriver collected no errors and 1 otherwise, so the run can serve as a
    /// pass/fail check.
    /// </summary>
    static int Main()
    {
        // Invariant culture makes every printed decimal use a dot whatever the host's settings.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // sound must be set here, before the first Clip call.
        sound = Add<SoundManager>("SoundManager");
        Add<InputManager>("InputManager");
        Add<GameManager>("GameManager");
        Add<EventsManager>("EventsManager");
        Add<ScreenManager>("ScreenManager").SelectedScene = Zalmera.Scene.Type.ControlRoom;
        Add<EmotionManager>("EmotionManager").emotionUI = Go("emotion panel");
        Clip("grab character");
        Clip("General Drop Sound");
        // The menu's view is the camera at the origin, 20 by 10, so OnScreen covers x from -10 to
        // 10 and y from -5 to 5, and with menuHeight 2 the menu band is y from -5 to -3.
        var menu = Add<MenuCanvas>("MenuCanvas");
        menu.view = Go("camera").transform;
        menu.viewSize = new Vector2(20, 10);
        menu.menuHeight = 2;
        // At y -4 the characters layout sits inside that menu band.
        var layout = Add<MenuLayout>("characters menu", menu.transform, 0, -4);
        menu.layouts.Add(layout);

        var alarm = Tappable<AlarmButton>("alarm button", -8, 1);
        alarm.controlRoomPc = alarm.GetComponent<PickController>();
        // These three buttons sit at x 30, 60 and 90, outside the view, which spans x -10 to 10.
        alarm.restRoomPc = Tappable<PickController>("rest room alarm button", 30, 1);
        alarm.hallwayPc = Tappable<PickController>("hallway alarm button", 60, 1);
        alarm.garagePc = Tappable<PickController>("garage alarm button", 90, 1);
        GameObject lampOn = Go("lamp on"), lampOff = Go("lamp off");
        // The lamp starts off and its off object active, so "alarm lamps on/off" first reads
        // False/True.
        lampOn.SetActive(false);
        alarm.switchOn = new List<GameObject> { lampOn };
        alarm.switchOff = new List<GameObject> { lampOff };
        var redLight = Add<SpriteRenderer>("red light");
        redLight.enabled = false;
        alarm.alarmBlink = new List<SpriteRenderer> { redLight };
        // Makes a parent holding n inactive children named name0, name1 and so on; the "radar lit"
        // watch counts the active ones.
        GameObject Radar(string name, int n)
        {
            var r = Go(name);
            for (int i = 0; i < n; i++) Go(name + i, r.transform).SetActive(false);
            return r;
        }
        alarm.radarDots = Radar("radar dot", 8);
        alarm.radarLines = Radar("radar line", 7);
        alarm.radarButtons = Radar("radar button", 3);
        var bell = Add<Animator>("bell", null, -6, 4);
        var ring = bell.gameObject.AddComponent<AlarmBellSound>();
        ring.sound1 = Clip("bell ring");
        ring.sound2 = Clip("bell stop");
        alarm.anims = new List<Animator> { bell };
        alarm.garageSpeaker = Add<Animator>("speaker", null, -4, 4);
        Go("speaker cone", alarm.garageSpeaker.transform);
        alarm.garageSpeaker.gameObject.AddComponent<SpeakerSound>().sound = Clip("speaker call");
        alarm.letGoToMssionButton = Go("go button").transform;

        // The chair gets an Animator on the same object as its PickController, which the "chair"
        // watch reads.
        var chair = Tappable<Chair>("chair", -3, 1);
        var chairAnim = chair.gameObject.AddComponent<Animator>();
        var sw = Tappable<LightSwitchController>("light switch", 8, 1);
        sw.switchOn = Add<SpriteRenderer>("switch shows on");
        sw.switchOff = Add<SpriteRenderer>("switch shows off");
        sw.light = Add<SpriteRenderer>("room light");
        // Only switchOn stays enabled, so the switch first shows "on" while the room light reads
        // False.
        sw.switchOff.enabled = sw.light.enabled = false;
        sw.chandeliers = new List<PickController> { Tappable<PickController>("chandelier", 8, 3) };
        sw.sound1 = Clip("switch click");
        // A sofa at x 3 and a bed at x 6, each with a collider so Physics2D.OverlapPointAll finds
        // them when a drag ends at (3, 1) or (6, 1).
        foreach (var (name, tag, x) in new[] { ("sofa", TagName.SittingArea, 3f), ("bed", TagName.SleepingArea, 6f) })
        {
            var seat = Add<Container>(name, null, x, 1);
            seat.tagName = tag;
            seat.gameObject.AddComponent<BoxCollider2D>();
        }

        // The figure stands at (0, 1), where the first drag starts.
        var fig = Go("dad", null, 0, 1);
        fig.AddComponent<SpriteRenderer>();
        fig.AddComponent<PolygonCollider2D>();
        fig.AddComponent<Rigidbody2D>();
        fig.AddComponent<MenuLockItem>();
        fig.AddComponent<PickController>();
        var dad = fig.AddComponent<CharController>();
        dad.ppPlay = Add<PingPongPlay>("body", fig.transform);
        // Every public CharContainer field of CharController gets its own Container child:
        // LeftHand at local x -1, RightHand at 1 and all others at 0, with Feet placed under an
        // extra "legs" child.
        foreach (var f in typeof(CharController).GetFields().Where(f => f.FieldType == typeof(CharController.CharContainer)))
        {
            float hx = f.Name == "LeftHand" ? -1 : f.Name == "RightHand" ? 1 : 0;
            var slot = Add<Container>(f.Name, f.Name == "Feet" ? Go("legs", fig.transform).transform : fig.transform, hx);
            // Only the two hand slots get colliders and hand tags.
            if (hx != 0)
            {
                slot.gameObject.AddComponent<BoxCollider2D>();
                slot.tagName = hx < 0 ? TagName.CharHandL : TagName.CharHandR;
            }
            // Every slot gets the same sleep offset and a sit offset shifted to its side: the left
            // hand gets (-1, -1).
            f.SetValue(dad, new CharController.CharContainer { container = slot, sitOffset = new Vector3(hx, -1), sleepOffset = new Vector3(0, 2) });
        }
        var outfit = dad.Outfit.container.gameObject.AddComponent<Clothing>();
        outfit.gameObject.AddComponent<SpriteRenderer>();
        // The outfit and the figure share the same three sprites.
        outfit.Standing = dad.Standing = Img("dad standing");
        outfit.Sitting = dad.Sitting = Img("dad sitting");
        outfit.Sleeping = dad.Sleeping = Img("dad sleeping");
        Add<Container>("mask", fig.transform).gameObject.AddComponent<MaskOnChar>();
        Add<Container>("oxygen", fig.transform).gameObject.AddComponent<OxygenCilinderSocket>();
        var eyes = Add<EyeBlinking>("eyes", fig.transform);
        eyes.ClosedEyes = Img("eyes shut");
        // The eye renderer and Emotion.NormalEyes get the same "eyes open" sprite, which
        // EyeBlinking later reads as the open eyes.
        eyes.gameObject.AddComponent<SpriteRenderer>().sprite = fig.AddComponent<Emotion>().NormalEyes = Img("eyes open");
        dad.alarmButton = alarm;
        dad.menuPosition = layout.transform;
        dad.visibilityPrefab = Go("visibility");
        dad.visibilityPrefab.AddComponent<Visibiliti>();
        // The visibility template starts inactive.
        dad.visibilityPrefab.SetActive(false);

        var yt = Add<YoutubeVideo>("YoutubeStreamManager");
        yt.ytBadLink = new Texture2D(1, 1) { name = "bad link" };
        yt.ytNetConn = new Texture2D(1, 1) { name = "no connection" };
        var tv = Add<MeshRenderer>("tv", null, -5, -1);
        tv.gameObject.AddComponent<MeshFilter>();
        var player = tv.gameObject.AddComponent<DRARODORVideoPlayer>();
        player.thumbnail = new Texture2D(1, 1) { name = "thumbnail" };
        player.loadingTexture = new Texture2D(1, 1) { name = "loading" };
        // The film is the one-second file written by BlankVideo, played from the tv's mesh and
        // repeated.
        player.videos.Add(new DRARODORVideoPlayer.VideoPlayerVideo("station film", BlankVideo(), DRARODORVideoPlayer.enumVideoType.Internal));
        player.autoPlay = true;
        player.playlistMode = DRARODORVideoPlayer.enumPlaylistMode.OneRepeat;

        // Every AudioSource on the object or its children; the watches below index the first and
        // second found.
        AudioSource[] Sounds(Component c) => c.GetComponentsInChildren<AudioSource>();
        Watch("alarm on", () => alarm.isOn);
        Watch("alarm lamps on/off", () => lampOn.activeSelf + "/" + lampOff.activeSelf);
        Watch("red light", () => redLight.enabled);
        // Sums the active children of all three radar parents, from 0 up to 18 (8 + 7 + 3).
        Watch("radar lit", () => new[] { alarm.radarDots, alarm.radarLines, alarm.radarButtons }.Sum(r => r.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf)));
        Watch("go button scale", () => alarm.letGoToMssionButton.localScale.x);
        Watch("bell", () => bell.CurrentState);
        // Prints "-" until the bell has any audio source.
        Watch("bell ring playing, volume", () => Sounds(bell).Length == 0 ? "-" : Sounds(bell)[0].isPlaying + ", " + Read(() => Sounds(bell)[0].volume));
        Watch("bell stop playing", () => Sounds(bell).Length > 1 && Sounds(bell)[1].isPlaying);
        Watch("speaker", () => alarm.garageSpeaker.CurrentState);
        Watch("speaker playing", () => Sounds(alarm.garageSpeaker).Any(s => s.isPlaying));
        Watch("chair", () => chairAnim.CurrentState);
        Watch("room light", () => sw.light.enabled);
        Watch("switch shows", () => sw.switchOn.enabled ? "on" : "off");
        Watch("switch click playing", () => Sounds(sw).Any(s => s.isPlaying));
        Watch("dad active", () => fig.activeSelf);
        // The parent's name, or "room" while the figure is at the root.
        Watch("dad in", () => fig.transform.parent ? fig.transform.parent.name : "room");
        Watch("dad at", () => fig.transform.position);
        Watch("dad stance", () => dad.CurrentStance);
        Watch("dad sprite", () => fig.GetComponent<SpriteRenderer>().sprite);
        Watch("dad eyes", () => eyes.GetComponent<SpriteRenderer>().sprite);
        Watch("sound played", () => sound.GetComponent<AudioSource>().clip);
        // Path.GetFileName returns null for a null texture name, which Read prints as "-".
        Watch("tv shows", () => Path.GetFileName(tv.material.mainTexture?.name));
        Watch("tv player", () => tv.GetComponent<MediaPlayerCtrl>().GetCurrentState());

        // With no action, this first Show prints every watch, because seen is still empty.
        Show("the room is built", () => { });
        Show("three frames: the figure checks in with the menu, the film loads", () => D.Step(3));
        // Each tap and drag point matches an object placed above: the switch at (8, 1), the chair
        // at (-3, 1), the figure at (0, 1), the sofa at (3, 1) and the bed at (6, 1).
        Show("tap the light switch", () => D.Tap(new Vector2(8, 1)));
        Show("tap the chair", () => D.Tap(new Vector2(-3, 1)));
        Show("drag dad onto the sofa", () => D.Drag(new Vector2(0, 1), new Vector2(3, 1)));
        Show("let go", () => { D.PointerUp(); D.Step(); });
        Show("drag dad onto the bed and let go", () => { D.Drag(new Vector2(3, 1), new Vector2(6, 1)); D.PointerUp(); D.Step(); });
        Show("tap the alarm button", () => D.Tap(new Vector2(-8, 1)));
        Show("half a second", () => D.Run(0.5f));
        Show("one second", () => D.Run(1));
        Show("tap the alarm button again", () => D.Tap(new Vector2(-8, 1)));
        Show("one second", () => D.Run(1));
        Show("tap the chandelier", () => D.Tap(new Vector2(8, 3)));
        // (0, -4) lies inside the menu band from y -5 to -3.
        Show("drag dad from the bed down into the menu and let go", () => { D.Drag(new Vector2(6, 1), new Vector2(0, -4)); D.PointerUp(); D.Step(); });

        // Every error EngineDriver collected is printed before the exit code is chosen.
        foreach (string e in D.Errors) Console.WriteLine("error: " + e);
        return D.Errors.Count == 0 ? 0 : 1;
    }
}
