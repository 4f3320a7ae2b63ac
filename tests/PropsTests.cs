/*
 * Tests each interactive prop script in a freshly reset scene. Each test builds minimal game
 * objects, wires the prop's fields by hand, and sends pointer, tap, drag and particle-hit events
 * through EngineDriver. Props sit at different x positions so that a tap or drop at a given x
 * reaches one intended collider. Clips are registered with the shared SoundManager before the
 * first Step. Several theories run with and without clips to check that a prop without sounds
 * still works and plays nothing. Time advances with Step and Run, and assertions read transforms,
 * renderer flags, animator states and AudioSource playback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalmera;

public class PropsTests : SceneTest
{
    /// <summary>
    /// Snd uses this to register test clips in the manager's clips list, and the light-pillar test
    /// reads the manager's own one-shot AudioSource through it.
    /// </summary>
    readonly SoundManager sm;

    /// <summary>
    /// The base constructor runs first and resets the engine, so these managers are added to an
    /// empty scene before every test.
    /// </summary>
    public PropsTests()
    {
        Add<InputManager>("input");
        sm = Add<SoundManager>("sound");
    }

    /// <summary>
    /// Creates a clip of the given length and adds it to the sound manager's clips, so a prop's
    /// sound fields can be set before the first Step.
    /// </summary>
    AudioClip Snd(string name, float seconds = 1)
    {
        AudioClip c = Clip(name, seconds);
        sm.clips.Add(c);
        return c;
    }

    /// <summary>
    /// Builds a prop named after T at (x, 0) with a 1x1 box collider and a PickController. The last
    /// line reuses a component that already exists, so Prop&lt;PickController&gt; returns the one
    /// just added instead of attaching a second.
    /// </summary>
    static T Prop<T>(float x = 0, Transform parent = null) where T : Component
    {
        GameObject go = Go(typeof(T).Name, parent, x);
        Box(go);
        go.AddComponent<PickController>();
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Vector2 P(float x, float y = 0) => new Vector2(x, y);
    /// <summary>
    /// Each helper steps once after the pointer event, so scripts see the move or release before
    /// the next assertion.
    /// </summary>
    static void Move(float x, float y = 0) { EngineDriver.PointerMove(P(x, y)); EngineDriver.Step(); }
    static void Up() { EngineDriver.PointerUp(); EngineDriver.Step(); }
    /// <summary>
    /// Drags and then releases, so the drop is handled at 'to'.
    /// </summary>
    static void Drop(Vector2 from, Vector2 to) { EngineDriver.Drag(from, to); Up(); }

    [Fact]
    public void AirHornLeverTurnsToPointerBlinksSoundsAndFadesOnRelease()
    {
        var horn = Prop<AirHornLeverMotion>();
        // With disableMove set, dragging should turn the lever instead of moving the object; the
        // position assertion below checks that the object stays at the origin.
        horn.GetComponent<PickController>().disableMove = true;
        // The handle sits one unit to the right of the pivot, at angle 0.
        horn.leverHandler = Go("handle", horn.transform, 1).transform;
        horn.airHornBlink = Add<SpriteRenderer>("blink");
        horn.airHornBlink.enabled = false;
        horn.sound1 = Snd("horn");
        EngineDriver.Step();
        EngineDriver.PointerDown(P(0));
        EngineDriver.Step();
        // With the pointer straight above the pivot, the horn does not blink yet.
        Move(0, 1);
        Assert.False(horn.airHornBlink.enabled);
        // The pointer at (-1, 0) is half a turn from the handle, so the horn is expected at 180
        // degrees. The child handle keeps a world angle of 0, so it counter-rotates.
        Move(-1);
        Assert.Equal(180, horn.transform.eulerAngles.z, 0.1);
        Assert.Equal(0, horn.leverHandler.eulerAngles.z, 0.1);
        Assert.Equal(Vector3.zero, horn.transform.position);
        Assert.True(horn.airHornBlink.enabled);
        AudioSource s = Sounds(horn)[0];
        Assert.True(s.isPlaying);
        // On release the blink stops at once, but the sound fades: it is partway down at 1.8 s,
        // and by 2.8 s it has stopped with its volume restored to 1.
        Up();
        Assert.False(horn.airHornBlink.enabled);
        EngineDriver.Run(1.8f);
        Assert.InRange(s.volume, 0.1f, 0.9f);
        Assert.True(s.isPlaying);
        EngineDriver.Run(1);
        Assert.False(s.isPlaying);
        Assert.Equal(1, s.volume);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void TapsToggleAlarmSoundsChairRoofDoorsAndLights(bool clip)
    {
        var alarm = Prop<AlarmButtonSound>();
        // Without clips the sound fields are null, and Playing finds no AudioSource and returns
        // false, so each sound assertion compares against clip.
        alarm.sound1 = clip ? Snd("a", 0.03f) : null;
        alarm.sound2 = clip ? Snd("b", 0.03f) : null;
        // Props sit at x = 0, 2, 4, 6 and 8, so each tap below hits exactly one of them.
        var chair = Prop<Chair>(2);
        var anim = chair.gameObject.AddComponent<Animator>();
        var lace = Prop<ControlRoomLace>(4);
        lace.roofDoorOpened = Go("opened").transform;
        lace.roofDoorClosed = Go("closed").transform;
        var open = Go("o", lace.roofDoorOpened);
        var shut = Go("c", lace.roofDoorClosed);
        // The roof door starts closed, with only the closed child active.
        open.SetActive(false);
        var sw = Prop<LightSwitchController>(6);
        sw.switchOn = Add<SpriteRenderer>("on");
        sw.switchOff = Add<SpriteRenderer>("off");
        sw.light = Add<SpriteRenderer>("light");
        sw.switchOff.enabled = sw.light.enabled = false;
        // The chandelier is a separate pickable at x = 8; tapping it in the second round is
        // expected to switch the light off.
        sw.chandeliers = new List<PickController> { Prop<PickController>(8) };
        sw.sound1 = clip ? Snd("click") : null;
        EngineDriver.Step();
        // The first alarm tap plays only the first sound; the next tap on the alarm plays only the
        // second.
        EngineDriver.Tap(P(0));
        Assert.Equal(clip, Playing(alarm) && !Playing(alarm, 1));
        EngineDriver.Tap(P(2));
        EngineDriver.Tap(P(4));
        EngineDriver.Tap(P(6));
        // After one tap on each prop, the chair is lowered, the roof door is open, and the light
        // is on with the off-switch sprite shown.
        Assert.Equal("Lower", anim.CurrentState);
        Assert.True(open.activeSelf && !shut.activeSelf);
        Assert.True(sw.light.enabled && sw.switchOff.enabled && !sw.switchOn.enabled);
        Assert.Equal(clip, Playing(sw));
        EngineDriver.Tap(P(0));
        Assert.Equal(clip, Playing(alarm, 1) && !Playing(alarm));
        EngineDriver.Tap(P(2));
        EngineDriver.Tap(P(4));
        // The second round taps the chandelier instead of the switch and still expects the light
        // off and the on-switch sprite back.
        EngineDriver.Tap(P(8));
        Assert.Equal("Upper", anim.CurrentState);
        Assert.True(!open.activeSelf && shut.activeSelf);
        Assert.True(!sw.light.enabled && sw.switchOn.enabled);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void ClockTapStartsHandsLightsAndLoopNextTapStopsThem(bool clip)
    {
        var clock = Prop<ClockFiretruck>();
        clock.secondHand = Go("s").transform;
        clock.minuteHand = Go("m").transform;
        clock.hourHand = Go("h").transform;
        clock.lights = Go("l").transform;
        clock.loop = clip ? Snd("tick") : null;
        EngineDriver.Step();
        // The tap starts the hands, but the lights stay off at first.
        EngineDriver.Tap(P(0));
        Assert.False(clock.lights.gameObject.activeSelf);
        // After 3.05 s the minute and hour hands have turned a few degrees backward in local z.
        // The second hand only has to fall inside a 3-degree window, which tolerates step timing.
        EngineDriver.Run(3.05f);
        Assert.Equal(356, clock.minuteHand.localEulerAngles.z, 0.01);
        Assert.Equal(358, clock.hourHand.localEulerAngles.z, 0.01);
        Assert.InRange(clock.secondHand.localEulerAngles.z, 297, 300);
        Assert.Equal(clip, Playing(clock));
        // The lights come on two frames later.
        EngineDriver.Step(2);
        Assert.True(clock.lights.gameObject.activeSelf);
        // The second tap freezes the second hand: its angle is unchanged one second later, the
        // lights are off and the loop has stopped.
        EngineDriver.Tap(P(0));
        float z = clock.secondHand.localEulerAngles.z;
        EngineDriver.Run(1);
        Assert.Equal(z, clock.secondHand.localEulerAngles.z);
        Assert.False(clock.lights.gameObject.activeSelf);
        Assert.False(Playing(clock));
    }

    [Fact]
    public void WaterHitsShrinkFireWithSmokeThenDestroyIt()
    {
        // The fire is a child of the house, and the last assertion checks that the house itself is
        // destroyed.
        var house = Go("house");
        var fire = Add<ExtinguishHouseFire>("fire", house.transform);
        fire.smoke = Add<ParticleSystem>("smoke");
        var flames = Add<ParticleScaler>("flames", fire.transform);
        // One hit is expected to cut the flame scale from 0.04 to 0.01, in both the scaler value
        // and its transform, and to start the smoke.
        flames.particleScale = 0.04f;
        EngineDriver.ParticleHit(fire.gameObject, Go("water"));
        EngineDriver.Step();
        Assert.Equal(0.01f, flames.particleScale, 4);
        Assert.Equal(0.01f, flames.transform.localScale.x, 4);
        Assert.True(fire.smoke.isPlaying);
        // The second hit leaves the house in place; the third destroys it.
        EngineDriver.ParticleHit(fire.gameObject, Go("water"));
        EngineDriver.Step();
        Assert.True(house != null);
        EngineDriver.ParticleHit(fire.gameObject, Go("water"));
        EngineDriver.Step();
        // Unity's overloaded == reports a destroyed object as null, so these checks use == instead
        // of Assert.Null.
        Assert.True(house == null);
    }

    [Fact]
    public void GarageSwitchOpensDoorSwapsSwitchesAndInExteriorWorksInsideDoor()
    {
        // Selecting the Exterior scene means the tap is also expected to open the inside door.
        Add<ScreenManager>("screens").SelectedScene = Scene.Type.Exterior;
        var sw = Prop<GarageDoorOpenBoth>();
        sw.Anim = sw.gameObject.AddComponent<Animator>();
        sw.AnimatinName = "Open";
        sw.sound1 = Snd("door");
        // The other switch sits at x = 3, away from the tapped one, and starts disabled.
        sw.otherSwitch = Box(Go("other", null, 3));
        sw.otherSwitch.enabled = false;
        sw.insideDoor = Add<GarageDoorLever>("inside");
        sw.insideDoor.Anim = sw.insideDoor.gameObject.AddComponent<Animator>();
        EngineDriver.Step();
        // The tap plays "Open" and the sound, disables this switch's collider and opens the inside
        // door. The other switch is enabled only after a second.
        EngineDriver.Tap(P(0));
        Assert.Equal("Open", sw.Anim.CurrentState);
        Assert.True(Sounds(sw)[0].isPlaying);
        Assert.False(sw.GetComponent<BoxCollider2D>().enabled);
        Assert.False(sw.insideDoor.closed);
        Assert.False(sw.otherSwitch.enabled);
        EngineDriver.Run(1);
        Assert.True(sw.otherSwitch.enabled);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void HeartMonitorRunsOnlyWithPatientAndStopsOnTapOrRemoval(bool clip)
    {
        // The bed container is at x = 5, 2 units wide, and holds the patient at first; the monitor
        // sits at 0.
        var bed = Add<Container>("bed", null, 5);
        Box(bed.gameObject, 2);
        var mon = Prop<HeartRateMonitor>();
        mon.ambulanceSleep = bed;
        var anim = mon.gameObject.AddComponent<Animator>();
        mon.AnimatinName1 = "On";
        mon.AnimatinName2 = "Off";
        mon.sound1 = clip ? Snd("beep") : null;
        var patient = Prop<PickController>(0, bed.transform);
        EngineDriver.Step();
        // Dragging the patient out to (0, 3), where there is no container, leaves the bed empty,
        // so the tap on the monitor does not switch it on.
        Drop(P(5), P(0, 3));
        EngineDriver.Tap(P(0));
        Assert.False(mon.isOn);
        // Once the patient is back in the bed, a tap turns the monitor on, and sound plays only
        // when there is a clip.
        Drop(P(0, 3), P(5));
        Assert.Equal(bed.transform, patient.transform.parent);
        EngineDriver.Tap(P(0));
        Assert.True(mon.isOn && Playing(mon) == clip);
        // Tapping the patient at x = 5 switches the monitor off without taking the patient out of
        // the bed.
        EngineDriver.Tap(P(5));
        Assert.False(mon.isOn || Playing(mon));
        Assert.Equal(bed.transform, patient.transform.parent);
        EngineDriver.Tap(P(0));
        Assert.True(mon.isOn);
        // Carrying the patient out while the monitor runs switches it off, and its animator ends
        // in "Off".
        Drop(P(5), P(5, 3));
        Assert.False(mon.isOn || Playing(mon));
        Assert.Equal("Off", anim.CurrentState);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void HydrantOpensAndRunsUntilNextTapOrFiveSeconds(bool clip)
    {
        var h = Prop<Hydrant>();
        h.mainCap = Go("main").transform;
        h.leftCap = Go("left").transform;
        h.rightCap = Go("right").transform;
        var water = Add<ParticleSystem>("water");
        h.particles = new List<ParticleSystem> { water };
        h.sound1 = clip ? Snd("water") : null;
        EngineDriver.Step();
        // Opening takes time: there is no water at 0.2 s, but by 0.6 s the caps have rotated and
        // the water runs.
        EngineDriver.Tap(P(0));
        EngineDriver.Run(0.2f);
        Assert.False(water.isPlaying);
        EngineDriver.Run(0.4f);
        Assert.Equal(270, h.mainCap.eulerAngles.z, 1.0);
        Assert.Equal(90, h.rightCap.eulerAngles.z, 1.0);
        Assert.True(water.isPlaying && Playing(h) == clip);
        // A tap while running stops water and sound at once, and 0.6 s later the left cap is back
        // at 0.
        EngineDriver.Tap(P(0));
        Assert.False(water.isPlaying || Playing(h));
        EngineDriver.Run(0.6f);
        Assert.Equal(0, h.leftCap.eulerAngles.z);
        // Left alone, the water is still running at 5.2 s and off by 5.6 s; a later tap starts it
        // again.
        EngineDriver.Tap(P(0));
        EngineDriver.Run(5.2f);
        Assert.True(water.isPlaying);
        EngineDriver.Run(0.4f);
        Assert.False(water.isPlaying || Playing(h));
        EngineDriver.Tap(P(0));
        EngineDriver.Run(0.6f);
        Assert.True(water.isPlaying);
    }

    [Fact]
    public void LadderSwingsUpAndDownMovingBucketDropPoint()
    {
        var l = Prop<Ledder>();
        var anim = l.gameObject.AddComponent<Animator>();
        l.AnimatinName1 = "Up";
        l.AnimatinName2 = "Down";
        l.ledder = Go("ladder").transform;
        var arm = Go("arm", l.ledder).transform;
        // The end transform is two levels below the arm, so its local angle shows whether it
        // counter-rotates against the arm.
        var end = Go("end", Go("mid", arm).transform).transform;
        var bucket = Add<Container>("bucket", null, 5);
        // The bucket container at x = 5 gets a 1x1 box, which is expected to be disabled while the
        // ladder moves.
        l.bucketContainer = Box(bucket.gameObject);
        l.sound1 = Snd("ladder");
        EngineDriver.Step();
        // During the swing both the ladder's and the bucket's colliders are off. At 0.5 s the arm
        // is about halfway to 6 degrees.
        EngineDriver.Tap(P(0));
        Assert.Equal("Up", anim.CurrentState);
        Assert.False(l.GetComponent<BoxCollider2D>().enabled || l.bucketContainer.enabled);
        EngineDriver.Run(0.5f);
        Assert.InRange(arm.localEulerAngles.z, 2.5f, 3.5f);
        // At 1.3 s the arm is at 6 degrees and the end at 354, which is -6, so the end stays
        // level. The bucket's drop point has moved and both colliders are back on.
        EngineDriver.Run(0.8f);
        Assert.Equal(6, arm.localEulerAngles.z, 0.2);
        Assert.Equal(354, end.localEulerAngles.z, 0.2);
        Assert.Equal(-1.71662f, bucket.dropPoint.y, 4);
        Assert.True(l.GetComponent<BoxCollider2D>().enabled && l.bucketContainer.enabled);
        // The next tap closes the ladder; after 1.3 s the arm and the drop point are back at 0.
        EngineDriver.Tap(P(0));
        Assert.True(l.closed);
        EngineDriver.Run(1.3f);
        Assert.Equal(0, arm.localEulerAngles.z, 0.2);
        Assert.Equal(0, bucket.dropPoint.y, 4);
    }

    [Fact]
    public void LightPillarClicksThenBreaksAndWorksAgainAfter25Seconds()
    {
        var lamp = Prop<LightPillar>();
        var broken = Add<SpriteRenderer>("broken", lamp.transform);
        broken.enabled = false;
        lamp.lightSr = Add<SpriteRenderer>("light");
        // The burst starts at x = 9, away from the lamp, so its later position shows it was moved
        // to the tap point.
        lamp.effect = Add<ParticleSystem>("burst", null, 9);
        lamp.effect.gameObject.AddComponent<ParticleSystemRenderer>();
        lamp.switchSound = Snd("click");
        lamp.brakeSound = Snd("break");
        // With clickCount 3, the third tap breaks the lamp.
        lamp.clickCount = 3;
        var toggle = lamp.gameObject.AddComponent<ToggleAnimation>();
        lamp.gameObject.AddComponent<Animator>();
        EngineDriver.Step();
        // One-shot sounds are read from the sound manager's own AudioSource.
        var oneShot = sm.GetComponent<AudioSource>();
        // Taps land off-centre at (0.2, 0.1), so the burst position shows it follows the tap point
        // and not the lamp's centre.
        EngineDriver.Tap(P(0.2f, 0.1f));
        Assert.Equal("click", oneShot.clip.name);
        EngineDriver.Tap(P(0.2f, 0.1f));
        Assert.True(lamp.lightSr.enabled);
        EngineDriver.Tap(P(0.2f, 0.1f));
        Assert.False(lamp.lightSr.enabled);
        Assert.True(broken.enabled);
        Assert.Equal("break", oneShot.clip.name);
        var burst = lamp.GetComponentInChildren<ParticleSystem>();
        Assert.Equal(new Vector3(0.2f, 0.1f, 0), burst.transform.position);
        // 0.2 s after breaking, the ToggleAnimation is closed and a tap does not relight the lamp;
        // after 25 s the light and the intact look return.
        EngineDriver.Run(0.2f);
        Assert.True(toggle.closed);
        EngineDriver.Tap(P(0.2f, 0.1f));
        Assert.False(lamp.lightSr.enabled);
        EngineDriver.Run(25);
        Assert.True(lamp.lightSr.enabled);
        Assert.False(broken.enabled);
    }

    [Fact]
    public void MicRecordsWhileHeldAndPlaysBackOnReleaseOrTimeout()
    {
        var mic = Prop<Mic>();
        // The fill image is a child of this panel, and the panel's active state shows whether
        // recording is on.
        var panel = Go("panel");
        mic.progress = Add<Image>("fill", panel.transform);
        var voice = mic.RecordedVoice = Add<AudioSource>("voice");
        EngineDriver.Step();
        // Holding for 1 s gives a fill of 1/3, which fits a 3 s recording limit; the second hold
        // below reaches that limit.
        EngineDriver.PointerDown(P(0));
        EngineDriver.Run(1);
        Assert.True(panel.activeSelf && Microphone.IsRecording(null));
        Assert.Equal(1 / 3f, mic.progress.fillAmount, 0.02);
        // Releasing ends recording, hides the panel and plays back the recording.
        Up();
        Assert.False(panel.activeSelf || Microphone.IsRecording(null));
        Assert.True(voice.isPlaying);
        voice.Stop();
        // Held without release, nothing plays at 2.9 s; by 3.1 s playback has started and the
        // panel is hidden.
        EngineDriver.PointerDown(P(0));
        EngineDriver.Run(2.9f);
        Assert.False(voice.isPlaying);
        EngineDriver.Run(0.2f);
        Assert.True(voice.isPlaying);
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void OxygenMaskSlotStandsDroppedItemUprightAtUnitScale()
    {
        // The slot at x = 5 carries both OxygenMaskReceive and a Container, with a 1x1 box.
        var slot = Add<OxygenMaskReceive>("slot", null, 5);
        Box(slot.gameObject);
        slot.gameObject.AddComponent<Container>();
        var mask = Prop<PickController>();
        // Scale 2 and a 40-degree rotation are set so that the reset to unit scale and angle 0
        // after the drop is visible.
        mask.transform.localScale = new Vector3(2, 2, 1);
        mask.transform.eulerAngles = new Vector3(0, 0, 40);
        EngineDriver.Step();
        Drop(P(0), P(5));
        Assert.Equal(slot.transform, mask.transform.parent);
        Assert.Equal(0, mask.transform.eulerAngles.z, 0.01);
        Assert.Equal(Vector3.one, mask.transform.localScale);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void PhoneLiftedLightsIndicatorRingsAtGlassesAndRestsOnCradle(bool clip)
    {
        // The cradle at the origin is tagged PhoneContainer and carries the indicator; the phone
        // starts as its child.
        var cradle = Add<Container>("cradle");
        Box(cradle.gameObject);
        cradle.tagName = TagName.PhoneContainer;
        var ind = cradle.gameObject.AddComponent<PhoneIndicator>();
        ind.indicatorOn = Go("on");
        ind.indicatorOff = Go("off");
        ind.indicatorOn.SetActive(false);
        var phone = Prop<Telephone>(0, cradle.transform);
        var look = phone.gameObject.AddComponent<SpriteRenderer>();
        look.sprite = Img("phone");
        phone.inHand = Img("hand");
        phone.sound1 = clip ? Snd("ring") : null;
        phone.sound2 = clip ? Snd("lift") : null;
        phone.rayCastFilter = 1;
        // The glasses box is 1 wide at 6.3, so a pointer at 6 is inside it and a pointer at 3 is
        // not.
        var glasses = Add<Container>("glasses", null, 6.3f);
        Box(glasses.gameObject);
        glasses.tagName = TagName.CharGlasses;
        EngineDriver.Step();
        // A tap alone keeps the resting sprite; a held pointer switches it to the in-hand sprite.
        EngineDriver.Tap(P(0));
        Assert.Equal("phone", look.sprite.name);
        EngineDriver.PointerDown(P(0.3f));
        EngineDriver.Step();
        Assert.Equal(phone.inHand, look.sprite);
        Up();
        // Dragging to the glasses lights the indicator, plays both sounds and flips the phone
        // vertically to a y scale of -1.
        EngineDriver.Drag(P(0), P(6));
        Assert.True(ind.indicatorOn.activeSelf && !ind.indicatorOff.activeSelf);
        Assert.Equal(clip, Playing(phone, 1) && Playing(phone));
        Assert.Equal(phone.inHand, look.sprite);
        Assert.Equal(-1, phone.transform.localScale.y);
        // Moving away from the glasses stops the ring and undoes the flip; moving back makes it
        // ring again.
        Move(3);
        Assert.False(Playing(phone));
        Assert.Equal(1, phone.transform.localScale.y);
        Move(6);
        Assert.Equal(clip, Playing(phone));
        // Dropping on the cradle silences the phone, makes the cradle its parent, and restores the
        // indicator, the resting sprite and the upright angle.
        Move(0);
        Up();
        Assert.False(Playing(phone));
        Assert.Equal(cradle.transform, phone.transform.parent);
        Assert.True(!ind.indicatorOn.activeSelf && ind.indicatorOff.activeSelf);
        Assert.Equal("phone", look.sprite.name);
        Assert.Equal(0, phone.transform.eulerAngles.z, 0.01);
    }

    [Fact]
    public void DragTakesTopmostItemAndDropFillsOnlyAnOpenContainer()
    {
        // The box is at x = 5 and 4 wide, so it covers x from 3 to 7.
        var box = Add<Container>("box", null, 5);
        Box(box.gameObject, 4);
        var a = Prop<PickController>();
        var b = Prop<PickController>();
        // a and b overlap at the origin, and a's higher sortingOrder makes it the item taken
        // first.
        a.gameObject.AddComponent<SpriteRenderer>().sortingOrder = 1;
        b.gameObject.AddComponent<SpriteRenderer>();
        EngineDriver.Step();
        // a is dropped into the box and snaps to the box's position (5, 0, 0).
        Drop(P(0), P(4));
        Assert.Equal(new Vector3(5, 0, 0), a.transform.position);
        // The box holds one item by default, so b dropped inside it stays unparented where it was
        // released.
        Drop(P(0), P(6.5f));
        Assert.True(b.transform.parent == null);
        Assert.Equal(6.5f, b.transform.position.x);
        // After AcceptMultipleObj is set, a short drag of b within the box makes the box its
        // parent.
        box.AcceptMultipleObj = true;
        Drop(P(6.5f), P(6.6f));
        Assert.Equal(box.transform, b.transform.parent);
        // With DoNotAcceptAnything set, a is taken out to 0 and dropping it back is refused.
        box.DoNotAcceptAnything = true;
        Drop(P(5), P(0));
        Drop(P(0), P(6));
        Assert.True(a.transform.parent == null);
    }
}
