using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zalmera;
using static UnityEngine.EngineDriver;
using T = Zalmera.Scene.Type;

public class MissionTests : SceneTest
{
    static Vector2 P(float x) => new Vector2(x, 0);

    static void At(T t) => Assert.Equal(t, ScreenManager.Instance.SelectedScene);

    static PickController Button(float x)
    {
        var b = Add<PickController>("button", null, x);
        Box(b.gameObject);
        Go("idle", b.transform);
        Go("pressed", b.transform).SetActive(false);
        return b;
    }

    static string Look(PickController b) => b.transform.GetChild(0).gameObject.activeSelf + "," + b.transform.GetChild(1).gameObject.activeSelf;

    static ScreenChanging Screens(params T[] kinds)
    {
        Add<InputManager>("input");
        Add<ScreenManager>("screens");
        Add<SoundManager>("sound");
        Add<MenuCanvas>("menu");
        var sc = Add<ScreenChanging>("screen");
        sc.leftButton = Button(-5);
        sc.rightButton = Button(5);
        sc.picturesRenderer = Add<SpriteRenderer>("pictures");
        sc.garagePanel = Add<SpriteRenderer>("panel");
        sc.missions = sc.missionsGarage = [Img("a"), Img("b"), Img("c"), Img("d")];
        sc.missionsScenes = [.. kinds];
        return sc;
    }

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

    static void Parked(FireAmbulanceTruck t, Transform p, float l, float r)
    {
        Assert.Equal(p.position, t.transform.position);
        Assert.Same(p, t.transform.parent);
        Assert.InRange(t.GetComponentInChildren<LimitingTheHose>().transform.position.x, l, r);
        Assert.True((t.GetComponentInChildren<example>().transform.position - t.GetComponentInChildren<RopeController>().transform.GetChild(0).position).magnitude < 1e-3f);
    }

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
        Run(0.9f);
        At(T.Exterior);
        Run(0.1f);
        At(T.Garage);
        Tap(P(5));
        Tap(P(20));
        Run(0.4f);
        At(T.Garage);
        Run(0.1f);
        At(T.Helipad);
        Assert.True(a.isOn);
    }

    [Fact]
    public void LetGoToMissionSendsTruckOut()
    {
        var sc = Screens(T.Mission);
        var menu = MenuCanvas.Instance;
        menu.menuHeight = 2;
        menu.layouts.Add(Add<MenuLayout>("layout"));
        var gift = Add<Giftbar>("giftbar");
        var go = Add<PickController>("letgo", null, 30).gameObject.AddComponent<LetGoToMission>();
        var box = Box(go.gameObject);
        go.screenChanger = sc;
        go.carPlace = Add<Animator>("carPlace").transform;
        var t = Truck(go.carPlace);
        var s = t.gameObject.AddComponent<EnableLightsAndSiren>();
        s.lights = [Add<SpriteRenderer>("flash")];
        s.siren = Clip("siren");
        var k = t.GetComponentInChildren<Container>();
        var item = Add<PickController>("item", k.transform);
        item.transform.localScale = Vector3.one / 2;
        var l = Add<Animator>("ladder", go.carPlace).gameObject.AddComponent<Ledder>();
        Box(l.gameObject);
        l.gameObject.AddComponent<PickController>();
        l.closed = false;
        l.ledder = Go("l0").transform;
        Go("l3", Go("l2", Go("l1", l.ledder).transform).transform);
        l.bucketContainer = Box(Add<Container>("ladderBucket").gameObject);
        go.garageDoor = Add<GarageDoorLever>("garageDoor");
        go.garageDoor.Anim = go.garageDoor.gameObject.AddComponent<Animator>();
        go.carAnimation = Add<Animator>("rig", null, 570);
        Go("seat", go.carAnimation.transform);
        go.came = Go("camera").transform;
        go.house = Add<SpriteRenderer>("house");
        go.houeseSprites = [Img("h0"), Img("h1"), Img("h2")];
        go.rightSideBush = Add<SpriteRenderer>("bush");
        go.missionAssets = Go("assets").transform;
        go.cat = go.dog = Go("pet");
        go.dummyPick = Go("dummy");
        go.backResetButton = Go("back");
        go.spwnedObjects = [];
        Step();
        Tap(P(30));
        Assert.False(box.enabled || menu.IsVisible || gift.gameObject.activeSelf || s.lights[0].enabled);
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
        Assert.True(menu.IsVisible && box.enabled);
        Run(1.5f);
        Assert.Equal(13, go.came.position.x, 0.3f);
        Assert.Equal(-2, go.came.position.y);
        Assert.False(menu.isCameraMoving);
    }
}
