/*
 * Tests for wearable and handheld items, run through a simulated engine driver D. Each test builds
 * a scene with the helpers Item, Slot and Fig, steps once so components start, then drags, taps
 * and runs time through D and checks component state. The constructor adds the input, sound, game
 * and events managers every test relies on. sm keeps the sound manager, whose clips list a test
 * fills before its first step. Put is the usual drop: drag, release, then one step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalmera;
using CT = Zalmera.CharController.CharacterType;
using D = UnityEngine.EngineDriver;

// Alarm, binoculars, helmets, casts, speaker and radio, vehicle flashers.
public class WearTests : SceneTest
{
    readonly SoundManager sm;
    /// <summary>
    /// World targets for a figure from Fig at x=0, body centre (0,3): Hat is 3+1.6=4.6, Glasses
    /// 3+1=4, Left is the left hand at x+1, Right the right hand at x-1. Away lies clear of every
    /// slot and item these tests place.
    /// </summary>
    static readonly Vector2 Away = new Vector2(3, -4), Hat = new Vector2(0, 4.6f), Glasses = new Vector2(0, 4), Left = new Vector2(1, 3), Right = new Vector2(-1, 3);

    public WearTests()
    {
        Add<InputManager>("input");
        sm = Add<SoundManager>("sound");
        Add<GameManager>("game");
        Add<EventsManager>("events");
    }

    /// <summary>
    /// Builds a 0.4 square pickable object at (x,y). When T is PickController, the one just added
    /// is returned rather than a second one being added.
    /// </summary>
    static T Item<T>(float x, float y, Transform parent = null) where T : Component
    {
        var go = Go(typeof(T).Name, parent, x, y);
        Box(go, 0.4f, 0.4f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<PickController>();
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// A Container named after its tag. With box false it gets no 0.5 collider.
    /// </summary>
    static Container Slot(Transform parent, TagName tag, float x, float y, bool box = true)
    {
        var c = Add<Container>(tag.ToString(), parent, x, y);
        c.tagName = tag;
        if (box) Box(c.gameObject, 0.5f, 0.5f);
        return c;
    }

    // A figure at (x, 3): hands at x+-1, glasses 1 up, hat 1.6 up.
    static CharController Fig(CT type, bool dummy = false, float x = 0, Transform parent = null)
    {
        var c = Add<CharController>("fig", parent, x, 3);
        c.CharType = type;
        c.isDummy = dummy;
        Box(c.gameObject, 2, 4);
        c.gameObject.AddComponent<SpriteRenderer>();
        c.gameObject.AddComponent<PickController>();
        // Wraps a fresh child slot at the given offset in a CharContainer.
        CharController.CharContainer S(TagName t, float sx, float sy, bool box = true) => new CharController.CharContainer { container = Slot(c.transform, t, sx, sy, box) };
        c.LeftHand = S(TagName.CharHand, 1, 0);
        c.RightHand = S(TagName.CharHandR, -1, 0);
        c.Glasess = S(TagName.CharGlasses, 0, 1);
        c.Hat = S(TagName.CharHat, 0, 1.6f);
        // The six remaining slots share one untagged container with no collider. So Outfit's
        // SpriteRenderer and Clothing end up on that shared object.
        c.Hair = c.Accesories = c.Mouth = c.Neck = c.Outfit = c.Feet = S(TagName.None, 0, 0, false);
        c.Outfit.container.gameObject.AddComponent<SpriteRenderer>();
        c.Outfit.container.gameObject.AddComponent<Clothing>();
        // The mask slot sits 0.6 above the body centre and has no collider.
        Slot(c.transform, TagName.None, 0, 0.6f, false).gameObject.AddComponent<MaskOnChar>();
        var h = c.gameObject.AddComponent<Hand>();
        h.leftHand = c.LeftHand.container;
        h.rightHand = c.RightHand.container;
        c.ppPlay = Add<PingPongPlay>("pp", c.transform);
        return c;
    }

    /// <summary>
    /// The step after release lets drop handling finish before a test asserts.
    /// </summary>
    static void Put(Vector2 from, Vector2 to)
    {
        D.Drag(from, to);
        D.PointerUp();
        D.Step();
    }

    /// <summary>
    /// A parent with n inactive children. Lit counts only its direct children that are active.
    /// </summary>
    static GameObject Radar(int n)
    {
        var r = Go("radar");
        for (int i = 0; i < n; i++) Go("r", r.transform).SetActive(false);
        return r;
    }

    static int Lit(GameObject r) => r.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);

    [Fact]
    public void AlarmButtonTogglesTheStation()
    {
        // Clip order matters: index 0 ring, 1 end and 2 speak are wired to the bell and the
        // speaker below.
        sm.clips.AddRange(new[] { Clip("ring"), Clip("end"), Clip("speak") });
        var a = Add<AlarmButton>("alarm");
        // Room PCs at x = 0, 2, 4, 6 on y=-6. The tap at (4,-6) hits rooms[2], the hallway, and
        // the tap at (0,-6) hits rooms[0], the control room.
        var rooms = Enumerable.Range(0, 4).Select(i => Item<PickController>(i * 2, -6)).ToArray();
        a.controlRoomPc = rooms[0]; a.restRoomPc = rooms[1]; a.hallwayPc = rooms[2]; a.garagePc = rooms[3];
        GameObject on = Go("on"), off = Go("off");
        on.SetActive(false);
        a.switchOn = new List<GameObject> { on };
        a.switchOff = new List<GameObject> { off };
        var blink = Add<SpriteRenderer>("blink");
        a.alarmBlink = new List<SpriteRenderer> { blink };
        var bell = Add<Animator>("bell");
        var bs = bell.gameObject.AddComponent<AlarmBellSound>();
        bs.sound1 = sm.clips[0]; bs.sound2 = sm.clips[1];
        a.anims = new List<Animator> { bell };
        // Radar groups of 8 dots, 7 lines and 3 buttons, all dark to begin with.
        a.radarDots = Radar(8); a.radarLines = Radar(7); a.radarButtons = Radar(3);
        a.garageSpeaker = Add<Animator>("speaker");
        Go("cone", a.garageSpeaker.transform);
        a.garageSpeaker.gameObject.AddComponent<SpeakerSound>().sound = sm.clips[2];
        a.letGoToMssionButton = Go("go").transform;
        Add<EmotionManager>("emotions").emotionUI = Go("ui");
        // The figure lies in a sleeping area, so the alarm's effect on its eyes can be checked.
        var bed = Slot(null, TagName.SleepingArea, 8, 0);
        var f = Fig(CT.DAD, parent: bed.transform);
        var eyes = Add<SpriteRenderer>("eyes", f.transform).gameObject.AddComponent<EyeBlinking>();
        eyes.ClosedEyes = Img("closed");
        f.gameObject.AddComponent<Emotion>().NormalEyes = Img("open");
        D.Step();

        D.Tap(new Vector2(4, -6));
        var bells = bell.GetComponentsInChildren<AudioSource>();
        var speaker = a.garageSpeaker.GetComponentInChildren<AudioSource>();
        Assert.True(a.isOn && on.activeSelf && !off.activeSelf && blink.enabled && bells[0].isPlaying && speaker.isPlaying);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Lit(a.radarDots), Lit(a.radarLines), Lit(a.radarButtons) });
        Assert.Equal("AlarmBell", bell.CurrentState);
        Assert.Equal("On", a.garageSpeaker.CurrentState);
        Assert.Equal("open", eyes.GetComponent<SpriteRenderer>().sprite.name);
        // At 0.55 s the first blink phase has gone dark and the go button is scaled. At 1.05 s the
        // blink is back and the bell is at full volume.
        D.Run(0.55f);
        Assert.False(blink.enabled);
        Assert.Equal(0, Lit(a.radarDots));
        Assert.NotEqual(1f, a.letGoToMssionButton.localScale.x);
        D.Run(0.5f);
        Assert.True(blink.enabled && Lit(a.radarLines) == 1 && bells[0].volume > 0.99f);

        // Switching off plays the end sound on the bell's second AudioSource and darkens every
        // radar child.
        D.Tap(new Vector2(0, -6));
        Assert.True(!a.isOn && !on.activeSelf && off.activeSelf && !blink.enabled && bells[1].isPlaying && !speaker.isPlaying);
        Assert.Equal(0, Lit(a.radarDots) + Lit(a.radarLines) + Lit(a.radarButtons));
        Assert.Equal("Default", bell.CurrentState);
        Assert.Equal("closed", eyes.GetComponent<SpriteRenderer>().sprite.name);
        // After 1.2 s the ring has stopped and the go button is back at unit scale.
        D.Run(1.2f);
        Assert.False(bells[0].isPlaying);
        Assert.Equal(Vector3.one, a.letGoToMssionButton.localScale);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void BinocularsShelfHandAndWorn(bool clip)
    {
        var f = Fig(CT.DAD);
        // A pilot helmet already worn on the hat, to show that binoculars displace it.
        var pilot = Item<Helmet>(0, 0, f.Hat.container.transform);
        pilot.helmetType = Helmet.HelmType.Pilot;
        var b = Item<Binocular>(0, 0, Slot(null, TagName.ShelfItem, 5, 0).transform);
        // Adds a child renderer of the binoculars, disabled unless on is true.
        SpriteRenderer R(string n, bool on = false) { var r = Add<SpriteRenderer>(n, b.transform); r.enabled = on; return r; }
        b.onShelf = R("shelf", true); b.inHand = R("hand"); b.lenses = R("lens"); b.eyes = R("eyes"); b.pupils = R("pupils");
        b.eyes.sprite = Img("open");
        var bl = Add<BinocularBlinking>("blink", b.transform);
        bl.eyes = b.eyes;
        bl.closedEyes = Img("closed");
        // Runs with and without a blink clip, so blinking must work either way.
        if (clip) sm.clips.Add(bl.sound1 = Clip("blink"));
        D.Step();

        // While held over the glasses slot, the hand sprite and lenses show and the shelf sprite
        // hides.
        D.Drag(new Vector2(5, 0), Glasses);
        Assert.True(b.inHand.enabled && b.lenses.enabled && !b.onShelf.enabled);
        D.PointerUp();
        D.Step();
        // Wearing the binoculars unparents the pilot helmet and swaps the lenses for eyes and
        // pupils.
        Assert.Null(pilot.transform.parent);
        Assert.True(b.eyes.enabled && b.pupils.enabled && !b.lenses.enabled);
        bool closed = false;
        // The step runs after each check, so up to 300 frames are sampled for a moment of closed
        // eyes.
        for (int i = 0; i < 300; i++, D.Step()) closed |= b.eyes.sprite == bl.closedEyes;
        Assert.True(closed);

        // In the right hand the binoculars are mirrored (x scale -1) and show their shelf sprite
        // again.
        Put(b.transform.position, Right);
        Assert.Equal(-1, b.transform.localScale.x);
        Assert.True(b.onShelf.enabled && !b.inHand.enabled && !b.eyes.enabled);
        // After 6 s the blinking has ended with the eyes open.
        D.Run(6);
        Assert.Equal("open", b.eyes.sprite.name);
    }

    [Fact]
    public void HelmetTakesItsPlaceByType()
    {
        Add<ScreenManager>("screens").SelectedScene = Scene.Type.ControlRoom;
        var f = Fig(CT.BOY);
        var glasses = Item<PickController>(0, 0, f.Glasess.container.transform);
        // Glasses and a mask already worn, to show that a vizor removes both.
        var mask = Item<PickController>(0, 0, f.GetComponentInChildren<MaskOnChar>().transform);
        var vizor = Item<Helmet>(5, 0);
        vizor.helmetType = Helmet.HelmType.Vizor;
        var viking = Item<Helmet>(6, 0);
        viking.helmetType = Helmet.HelmType.Viking;
        var normal = Item<Helmet>(9, 0);
        // A locker at (8,0) for the plain helmet lying at (9,0).
        Slot(null, TagName.Locker, 8, 0);
        D.Step();

        // A vizor on the hat unparents the glasses and mask, locks the glasses slot and sits 0.24
        // lower. Taking it off unlocks the slot.
        Put(new Vector2(5, 0), Hat);
        Assert.Null(glasses.transform.parent);
        Assert.Null(mask.transform.parent);
        Assert.True(f.Glasess.container.DoNotAcceptAnything);
        Assert.Equal(-0.24f, vizor.transform.localPosition.y, 3);
        Put(vizor.transform.position, Away);
        Assert.False(f.Glasess.container.DoNotAcceptAnything);

        // A viking helmet is worn at 0.9 scale, 0.1 up. A plain helmet in the locker gets 0.9
        // scale, 0.15 along x.
        Put(new Vector2(6, 0), Hat);
        Assert.Equal(new Vector3(0.9f, 0.9f, 1), viking.transform.localScale);
        Assert.Equal(0.1f, viking.transform.localPosition.y, 3);
        Put(new Vector2(9, 0), new Vector2(8, 0));
        Assert.Equal(0.9f, normal.transform.localScale.x, 3);
        Assert.Equal(0.15f, normal.transform.localPosition.x, 3);
    }

    [Fact]
    public void CastFitsAFreeHandAndFollowsStance()
    {
        var f = Fig(CT.TEENBOY);
        // A dummy figure at x=8, whose left hand is at (9,3).
        Fig(CT.DAD, true, 8);
        Slot(null, TagName.SittingArea, -6, 3);
        var cast = Item<HandleCast>(5, 0);
        // The left-hand rotation in degrees used while the figure sits.
        cast.leftHandSitting = 40;
        sm.clips.Add(cast.audio = Clip("cast"));
        var other = Item<HandleCast>(6, 0);
        var third = Item<HandleCast>(7, 0);
        D.Step();

        // In a free hand the cast shrinks to 0.75 and its clip plays through the sound manager's
        // source.
        Put(new Vector2(5, 0), Left);
        Assert.Equal(new Vector3(0.75f, 0.75f, 1), cast.transform.localScale);
        Assert.Equal("cast", sm.GetComponent<AudioSource>().clip.name);
        // The second cast is refused by the other hand of a figure already in a cast, and the
        // third by the dummy.
        Put(new Vector2(6, 0), Right);
        Assert.Null(other.transform.parent);
        Put(new Vector2(7, 0), new Vector2(9, 3));
        Assert.Null(third.transform.parent);

        // Dragging the figure by its body, with no release, over the sitting area turns the cast
        // to 40 degrees. Moving it off turns it back to 0.
        D.Drag(new Vector2(0, 2), new Vector2(-6, 3));
        Assert.Equal(40, cast.transform.eulerAngles.z, 2);
        D.PointerMove(new Vector2(-6, 8));
        D.Step();
        Assert.Equal(0, cast.transform.eulerAngles.z, 2);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void SpeakerAndRadioTalkOverGlassesAndTakeTheirPose(bool clip)
    {
        var voices = Enumerable.Range(0, 8).Select(i => Clip("v" + i)).ToList();
        sm.clips.AddRange(voices);
        Fig(CT.DAD);
        Fig(CT.MOM, x: 8);
        var sp = Item<HandSpeaker>(5, 0);
        sp.handSounds = voices;
        // ~0 sets every bit, so the raycast filter takes in all layers.
        sp.rayCastFilter = ~0;
        D.Step();

        // Over the glasses of the figure at x=0, one source plays a clip from the first four
        // voices.
        D.Drag(new Vector2(5, 0), Glasses);
        D.Step(5);
        var heard = sp.GetComponentsInChildren<AudioSource>();
        Assert.Single(heard);
        Assert.True(heard[0].isPlaying && voices.IndexOf(heard[0].clip) < 4);
        // Moving off stops the voice, and coming back adds a second source.
        D.PointerMove(Away);
        D.Step();
        Assert.False(heard[0].isPlaying);
        D.PointerMove(Glasses);
        D.Step();
        Assert.Equal(2, sp.GetComponentsInChildren<AudioSource>().Length);
        // Dropped in the left hand, the speaker takes a fixed pose of (0.62,0.26) and 240 degrees.
        // Its sources are gone 3 s later.
        D.PointerMove(Left);
        D.PointerUp();
        D.Step();
        Assert.Equal(new Vector3(0.62f, 0.26f, 0), sp.transform.localPosition);
        Assert.Equal(240, sp.transform.localEulerAngles.z, 2);
        D.Run(3);
        Assert.Empty(sp.GetComponentsInChildren<AudioSource>());

        var radio = Item<RadioInHand>(5, 0);
        radio.tr = Go("tr", radio.transform).transform;
        radio.handSounds = voices;
        radio.rayCastFilter = ~0;
        radio.inHandSprite = Img("held");
        if (clip) sm.clips.AddRange(new[] { radio.sound1 = Clip("up"), radio.sound2 = Clip("down") });
        // The collider sizes for rest and for while clicked. Only x is asserted: 0.4 at rest, 1
        // while clicked.
        radio.DefaultSize = new RadioInHand.BoxColliderSize { size = new Vector2(0.4f, 0.4f) };
        radio.OnClickSize = new RadioInHand.BoxColliderSize { size = new Vector2(1, 1) };
        D.Step();
        // After the first step the radio's tr child rests at 90 degrees.
        Assert.Equal(90, radio.tr.localEulerAngles.z, 2);
        // (8,4) is the glasses point of the figure at x=8. The collider grows to the clicked size
        // and the voice comes from the last four clips.
        D.Drag(new Vector2(5, 0), new Vector2(8, 4));
        Assert.Equal(1, radio.GetComponent<BoxCollider2D>().size.x);
        Assert.True(voices.IndexOf(radio.GetComponentsInChildren<AudioSource>().Last().clip) >= 4);
        // Released in that figure's left hand at (9,3): held sprite, tr at 335 and the collider
        // stays large.
        D.PointerMove(new Vector2(9, 3));
        D.PointerUp();
        D.Step();
        Assert.Equal("held", radio.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(335, radio.tr.localEulerAngles.z, 2);
        Assert.Equal(1, radio.GetComponent<BoxCollider2D>().size.x);
        // Taken out, the radio goes back to 90 degrees and a 0.4 collider, with no sprite.
        Put(new Vector2(9, 3), Away);
        Assert.Equal(90, radio.tr.localEulerAngles.z, 2);
        Assert.Equal(0.4f, radio.GetComponent<BoxCollider2D>().size.x);
        Assert.Null(radio.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void FlashersBlinkWhileAFigureRidesUntilTappedAndStopWhenAnythingLeaves()
    {
        Add<MenuCanvas>("menu");
        // An untagged car slot at (5,0) with sorting order 7, plus one hidden flasher.
        var car = Slot(null, TagName.None, 5, 0);
        car.gameObject.AddComponent<SpriteRenderer>().sortingOrder = 7;
        var fl = Add<SpriteRenderer>("flasher", car.transform);
        fl.enabled = false;
        car.gameObject.AddComponent<OnReceiveEnableLights>().flashers = new List<SpriteRenderer> { fl };
        var f = Fig(CT.DAD);
        // The figure gets a Rigidbody2D before it rides.
        f.gameObject.AddComponent<Rigidbody2D>();
        // A plain item at (0,-3), to show that anything riding starts the flashers.
        Item<PickController>(0, -3);
        D.Step();

        // Once the figure is in, the flasher toggles about every 0.5 s: on at 0.6, off at 1.1, on
        // at 1.6. The rider takes the car's order of 7.
        Put(new Vector2(0, 2), new Vector2(5, 0));
        D.Run(0.6f);
        Assert.True(fl.enabled);
        D.Run(0.5f);
        Assert.False(fl.enabled);
        D.Run(0.5f);
        Assert.True(fl.enabled);
        Assert.Equal(7, f.GetComponent<SpriteRenderer>().sortingOrder);
        // A tap on the car stops the flashing.
        D.Tap(new Vector2(5, 0));
        D.Run(2);
        Assert.False(fl.enabled);
        // Taken out, the figure is unparented and its sorting order goes back to 0.
        Put(new Vector2(5, 0), new Vector2(-5, 0));
        Assert.Null(f.transform.parent);
        Assert.Equal(0, f.GetComponent<SpriteRenderer>().sortingOrder);

        // An item riding starts the flashers too, and taking it out stops them.
        Put(new Vector2(0, -3), new Vector2(5, 0));
        D.Run(0.6f);
        Assert.True(fl.enabled);
        Put(new Vector2(5, 0), new Vector2(0, -3));
        D.Run(1);
        Assert.False(fl.enabled);
    }
}
