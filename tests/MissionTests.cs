/*
 * Tests for moving between the game's places: ScreenChanging's picture buttons, the MissionButton
 * that parks the trucks and switches scene, and LetGoToMission, which sends the fire truck out to
 * the mission. Screens builds the shared camera, places, menu and a ScreenChanging with four
 * pictures and the given scene kinds. Truck and LetGo add the vehicle and garage objects. The
 * checks read ScreenManager's selected scene and camera position after timed runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalmera;
using static UnityEngine.EngineDriver;
using T = Zalmera.Scene.Type;

public class MissionTests : SceneTest
{
    static Vector2 P(float x) => new Vector2(x, 0);

    static void At(T t) => Assert.Equal(t, ScreenManager.Instance.SelectedScene);

    /// <summary>
    /// A button has an idle child first and a hidden pressed child second. Look reports their
    /// activeSelf in that order, so "True,False" means released.
    /// </summary>
    static PickController Button(float x)
    {
        var b = Add<PickController>("button", null, x);
        Box(b.gameObject);
        Go("idle", b.transform);
        Go("pressed", b.transform).SetActive(false);
        return b;
    }

    static string Look(PickController b) => b.transform.GetChild(0).gameObject.activeSelf + "," + b.transform.GetChild(1).gameObject.activeSelf;

    // The camera starts at the Exterior place; the Mission place is at x 560.
    static ScreenChanging Screens(params T[] kinds)
    {
        Add<InputManager>("input");
        var sm = Add<ScreenManager>("screens");
        sm.mainCamera = Go("camera").transform;
        sm.mainCamera.position = new Vector3(-40, 0, -10);
        // The tests find the camera at x -40 for Exterior, 0 for Garage and 20 for Helipad.
        sm.places = [new(-40, 0), new(-20, 0), new(0, 0), new(20, 0), new(560, 0)];
        Add<SoundManager>("sound");
        var menu = Add<MenuCanvas>("menu");
        menu.view = sm.mainCamera;
        menu.viewSize = new Vector2(30, 10);
        menu.menuHeight = 2;
        menu.layouts.Add(Add<MenuLayout>("layout"));
        var sc = Add<ScreenChanging>("screen");
        sc.leftButton = Button(-5);
        sc.rightButton = Button(5);
        sc.picturesRenderer = Add<SpriteRenderer>("pictures");
        sc.garagePanel = Add<SpriteRenderer>("panel");
        sc.missions = sc.missionsGarage = [Img("a"), Img("b"), Img("c"), Img("d")];
        sc.missionsScenes = [.. kinds];
        return sc;
    }

    /// <summary>
    /// The truck carries a hose made at x -20, a rope with one segment, an example end at (3,1), an
    /// open door, a water canon, and a boom with a disabled box and a bucket Container. Parked
    /// checks the hose's x range and that the rope's first segment sits on the example end.
    /// </summary>
    static FireAmbulanceTruck Truck(Transform p)
    {
        var t = Add<FireAmbulanceTruck>("truck", p);
        Add<PickController>("hose", t.transform, -20).gameObject.AddComponent<LimitingTheHose>();
        Go("segment", Add<RopeController>("rope", t.transform).transform);
        Add<example>("end", t.transform, 3, 1);
        var door = Add<Animator>("door", t.transform).gameObject.AddComponent<ToggleAnimation>();
        door.closed = false;
        door.gameObject.AddComponent<TruckDoor>();
        Add<PickController>("canon", t.transform).gameObject.AddComponent<WaterCanon>().water = Add<ParticleSystem>("water");
        var boom = Add<FollowMouseFiretruckBucket>("boom", t.transform);
        Box(boom.gameObject).enabled = false;
        Add<Container>("bucket", Go("arm", boom.transform).transform);
        return t;
    }

    static void Seen(float x, float y) => Assert.Equal(new Vector3(x, y, -10), ScreenManager.Instance.mainCamera.position);

    static void Parked(FireAmbulanceTruck t, Transform p, float l, float r)
    {
        Assert.Equal(p.position, t.transform.position);
        Assert.Same(p, t.transform.parent);
        Assert.InRange(t.GetComponentInChildren<LimitingTheHose>().transform.position.x, l, r);
        Assert.True((t.GetComponentInChildren<example>().transform.position - t.GetComponentInChildren<RopeController>().transform.GetChild(0).position).magnitude < 1e-3f);
    }

    /// <summary>
    /// Holding the left button on picture 0 wraps round to picture 3 and shows the pressed child
    /// until release. Two taps on the right button then go from 3 to 0 to 1.
    /// </summary>
    [Fact]
    public void ScreenButtonsStepRound()
    {
        var sc = Screens();
        Step();
        PointerDown(P(-5));
        Step();
        Assert.Same(sc.missions[3], sc.picturesRenderer.sprite);
        Assert.Equal("False,True", Look(sc.leftButton));
        PointerUp();
        Step();
        Assert.Equal("True,False", Look(sc.leftButton));
        Tap(P(5));
        Tap(P(5));
        Assert.Same(sc.missions[1], sc.picturesRenderer.sprite);
        Assert.Equal("True,False", Look(sc.rightButton));
    }

    /// <summary>
    /// The left button selects picture 3 before the go button at x 20 is tapped. The garage panel
    /// then shows that picture, the alarm turns on, the fire truck parks outside at x 512 and the
    /// ambulance in the garage at x 450.
    /// </summary>
    [Fact]
    public void MissionButtonParksVehicles()
    {
        var sc = Screens(T.Helipad, T.Mission, T.Garage, T.Exterior);
        Add<GameManager>("game");
        var a = Add<AlarmButton>("alarm");
        a.switchOn = a.switchOff = [];
        a.alarmBlink = [];
        a.anims = [];
        a.radarDots = a.radarLines = a.radarButtons = Go("radar");
        for (int i = 0; i < 8; i++)
            Go("dot", a.radarDots.transform);
        a.controlRoomPc = a.restRoomPc = a.hallwayPc = a.garagePc = a.gameObject.AddComponent<PickController>();
        a.garageSpeaker = Add<Animator>("speaker");
        a.garageSpeaker.gameObject.AddComponent<SpeakerSound>().sound = Clip("s");
        a.letGoToMssionButton = Go("cone", a.garageSpeaker.transform).transform;
        var mb = Add<PickController>("go", null, 20).gameObject.AddComponent<MissionButton>();
        Box(mb.gameObject);
        mb.screenChanger = sc;
        mb.allAlarmButton = a;
        mb.fireTruck = Truck(null);
        mb.ambulanceTruck = Truck(null);
        mb.garageParking = Go("garage", null, 450).transform;
        mb.outsideParking = Go("outside", null, 512).transform;
        mb.garagePic = Add<SpriteRenderer>("pic");
        Step();
        Tap(P(-5));
        Tap(P(20));
        Assert.Same(sc.missions[3], sc.garagePanel.sprite);
        Assert.Equal(3, sc.garagePanelNumerator);
        Assert.True(a.isOn && !mb.garagePic.enabled);
        Parked(mb.fireTruck, mb.outsideParking, 502.4f, 525.4f);
        Parked(mb.ambulanceTruck, mb.garageParking, 447.1f, 452.5f);
        // The switch to the Garage comes between 0.9 and 1 s. Started from the garage with picture
        // 0, the Helipad follows between 0.4 and 0.5 s, and the alarm stays on.
        Run(0.9f);
        At(T.Exterior);
        Seen(-40, 0);
        Run(0.1f);
        At(T.Garage);
        Seen(0, 0);
        Tap(P(5));
        Tap(P(20));
        Run(0.4f);
        At(T.Garage);
        Run(0.1f);
        At(T.Helipad);
        Seen(20, 0);
        Assert.True(a.isOn);
    }

    // The go button in the garage, with the fire truck parked (its ladder open, an item in the bucket) and a figure
    // for each patient; the camera looks at the Garage place.
    static LetGoToMission LetGo(T kind, CharController patient = null)
    {
        var sc = Screens(kind);
        // Starts in the Garage with the camera already on place 0.
        ScreenManager.Instance.SelectedScene = T.Garage;
        ScreenManager.Instance.mainCamera.position = new Vector3(0, 0, -10);
        Add<Giftbar>("giftbar");
        var go = Add<PickController>("letgo", null, 30).gameObject.AddComponent<LetGoToMission>();
        Box(go.gameObject);
        go.screenChanger = sc;
        go.carPlace = Add<Animator>("carPlace").transform;
        var t = Truck(go.carPlace);
        var s = t.gameObject.AddComponent<EnableLightsAndSiren>();
        s.lights = [Add<SpriteRenderer>("flash")];
        s.siren = Clip("siren");
        // The item sits in the bucket at half scale. Launching the truck empties the bucket and
        // restores the item to scale 1.
        Add<PickController>("item", t.GetComponentInChildren<Container>().transform).transform.localScale = Vector3.one / 2;
        var l = Add<Animator>("ladder", go.carPlace).gameObject.AddComponent<Ledder>();
        Box(l.gameObject);
        l.gameObject.AddComponent<PickController>();
        // The ladder starts open, with three nested segments under l0, so the test can see the
        // launch close it.
        l.closed = false;
        l.ledder = Go("l0").transform;
        Go("l3", Go("l2", Go("l1", l.ledder).transform).transform);
        l.bucketContainer = Box(Add<Container>("ladderBucket").gameObject);
        go.garageDoor = Add<GarageDoorLever>("garageDoor");
        go.garageDoor.Anim = go.garageDoor.gameObject.AddComponent<Animator>();
        go.carAnimation = Add<Animator>("rig", null, 570);
        Go("seat", go.carAnimation.transform);
        go.came = ScreenManager.Instance.mainCamera;
        go.house = Add<SpriteRenderer>("house");
        go.houeseSprites = [Img("h0"), Img("h1"), Img("h2")];
        go.rightSideBush = Add<SpriteRenderer>("bush");
        go.missionAssets = Go("assets").transform;
        go.cat = go.dog = Go("pet");
        go.fire = Go("fire");
        go.bicycle = Go("bicycle");
        go.trash = Go("trash");
        // All three patient roles get the same figure, or null.
        go.kid = go.grandma = go.mom = patient;
        go.missionCollider = Go("missionCollider", null, 565, -2).transform;
        go.dummyPick = Go("dummy");
        go.backResetButton = Go("back");
        go.spwnedObjects = [];
        return go;
    }

    /// <summary>
    /// Tapping the go button at x 30 disables it, hides the menu and gift bar, turns the flash
    /// light off and starts the siren. By 1.1 s the ladder is closed and the garage door open. By
    /// 2.6 s both animators are in their going-out states and the truck rides on the rig's seat
    /// with its door closed and boom box on. By then one mission asset is placed, a house sprite is
    /// picked and the Mission scene is selected.
    /// </summary>
    [Fact]
    public void LetGoToMissionSendsTruckOut()
    {
        var go = LetGo(T.Mission);
        var menu = MenuCanvas.Instance;
        var box = go.GetComponent<BoxCollider2D>();
        var t = go.carPlace.GetComponentInChildren<FireAmbulanceTruck>();
        var s = t.GetComponent<EnableLightsAndSiren>();
        var k = t.GetComponentInChildren<Container>();
        var item = k.GetComponentInChildren<PickController>();
        var l = go.carPlace.GetComponentInChildren<Ledder>();
        Step();
        Tap(P(30));
        Assert.False(box.enabled || menu.IsVisible || Giftbar.Instance.gameObject.activeSelf || s.lights[0].enabled);
        Assert.True(s.GetComponentInChildren<AudioSource>().isPlaying);
        Run(1.1f);
        Assert.True(l.closed && k.IsEmpty && item.transform.localScale == Vector3.one);
        Assert.False(go.garageDoor.closed);
        Run(1.5f);
        Assert.Equal("GoOut", go.carPlace.GetComponent<Animator>().CurrentState);
        Assert.Equal("FirstMove", go.carAnimation.CurrentState);
        Parked(t, go.carAnimation.transform.GetChild(0), 569.1f, 589.1f);
        Assert.True(t.GetComponentInChildren<ToggleAnimation>().closed && t.GetComponentInChildren<BoxCollider2D>().enabled);
        Assert.Equal(1, go.missionAssets.childCount);
        Assert.Contains(go.house.sprite, go.houeseSprites);
        At(T.Mission);
        Assert.True(menu.IsVisible && !box.enabled);
        // A second tap and 1.5 s leave the camera at (573,-2,-10), end the menu's camera move,
        // hide the dummy pick and enable the go button again.
        Tap(P(30));
        Run(1.5f);
        Assert.Equal(new Vector3(573, -2, -10), go.came.position);
        Assert.False(menu.isCameraMoving || go.dummyPick.activeSelf);
        Assert.True(box.enabled);
    }

    /// <summary>
    /// For a Garage mission the fires go on the house: three with house sprite h0 and two
    /// otherwise. The house sits at y 9.78 with h2 and 9.32 otherwise.
    /// </summary>
    [Fact]
    public void GarageMissionSetsFiresOnTheHouse()
    {
        var go = LetGo(T.Garage);
        Step();
        Tap(P(30));
        Run(3);
        At(T.Mission);
        Assert.Equal(go.house.sprite == go.houeseSprites[0] ? 3 : 2, go.missionAssets.childCount);
        Assert.All(go.missionAssets.Cast<Transform>(), f => Assert.Equal("fire", f.name));
        Assert.Equal(go.house.sprite == go.houeseSprites[2] ? 9.78f : 9.32f, go.house.transform.localPosition.y);
    }

    // The patient stands on screen in the garage, or is stored in the menu, when the ambulance leaves.
    [Theory]
    [InlineData(0)]
    [InlineData(100)]
    public void AmbulanceBringsThePatientToTheMission(float x)
    {
        Add<GameManager>("game");
        Add<EventsManager>("events");
        var faces = Add<EmotionManager>("emotions");
        faces.emotionUI = Go("emotionUI");
        faces.faces = [Img("f0"), Img("f1"), Img("f2"), Img("f3"), Img("f4"), Img("f5")];
        // At x 0 the boy is on screen and stays active after two frames. At x 100 he is stored in
        // the menu and hidden.
        var c = Figure(CharController.CharacterType.BOY, x, null, Spot());
        var go = LetGo(T.Exterior, c);
        Step(2);
        Assert.Equal(x == 0, c.gameObject.activeSelf);
        Tap(P(30));
        Run(3);
        At(T.Mission);
        // Either way he ends active under the mission collider at local (8.4,4), standing, with
        // the sixth face on his eye renderer.
        Assert.True(c.gameObject.activeSelf);
        Assert.Same(go.missionCollider, c.transform.parent);
        Assert.Equal(new Vector3(8.4f, 4), c.transform.localPosition);
        Assert.Equal(CharController.StanceTypes.STANDING, c.CurrentStance);
        Assert.Same(faces.faces[5], c.GetComponentInChildren<EyeBlinking>().GetComponent<SpriteRenderer>().sprite);
    }
}
