/*
 * Drag-and-drop tests for character figures: EngineDriver moves the pointer and steps frames, and
 * the checks read stance, sprites, hand and feet offsets, parent and the last sound clip. The
 * constructor builds the scene the three tests share: the managers, a menu canvas that follows a
 * camera and holds one layout, and a disabled alarm button. Fig gives every figure the same stance
 * sprites, so a sprite check tells which stance is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zalmera;
using S = Zalmera.CharController.StanceTypes;
using T = Zalmera.CharController.CharacterType;

public class CharacterTests : SceneTest
{
    readonly MenuCanvas menu;
    readonly MenuLayout layout;
    readonly GameObject vis;
    readonly AlarmButton alarm;
    readonly Sprite stand = Img("stand"), sit = Img("sit"), sleep = Img("sleep"), shut = Img("shut");

    public CharacterTests()
    {
        Add<GameManager>("gm");
        Add<InputManager>("input");
        Add<EventsManager>("events");
        // The first test reads these clip names back from the sound manager's AudioSource: the
        // grab clip after a drop into the seat, the drop clip after a free drop.
        Add<SoundManager>("sound").clips.AddRange(new[] { Clip("grab character"), Clip("General Drop Sound") });
        Add<EmotionManager>("emotions").emotionUI = Go("emotionUI");
        menu = Add<MenuCanvas>("menu");
        menu.view = Go("camera").transform;
        menu.viewSize = new Vector2(20, 10);
        menu.menuHeight = 2;
        layout = Add<MenuLayout>("characters", menu.transform);
        menu.layouts.Add(layout);
        vis = Spot();
        alarm = Add<AlarmButton>("alarm");
        alarm.enabled = false;
    }

    /// <summary>
    /// Figure and outfit Clothing get the same stance sprites, so the first test can check both.
    /// menuPosition is the layout that stored figures are parented to, as the second test checks.
    /// </summary>
    CharController Fig(T type, float x, Transform parent = null)
    {
        var c = Figure(type, x, parent, vis);
        var cl = c.Outfit.container.GetComponent<Clothing>();
        cl.Standing = c.Standing = stand;
        cl.Sitting = c.Sitting = sit;
        cl.Sleeping = c.Sleeping = sleep;
        c.GetComponentInChildren<EyeBlinking>().ClosedEyes = shut;
        c.alarmButton = alarm;
        c.menuPosition = layout.transform;
        return c;
    }

    static void Drop(float x0, float y0, float x1, float y1)
    {
        EngineDriver.Drag(new Vector2(x0, y0), new Vector2(x1, y1));
        EngineDriver.PointerUp();
        EngineDriver.Step();
    }

    /// <summary>
    /// Seat at x 3, bed at x 6 and a box at x 7 that refuses everything. The refused drop on the
    /// box leaves the figure free and standing, and only that drop plays the general drop sound.
    /// </summary>
    [Fact]
    public void FigureSitsOnSeatSleepsOnBedStandsElsewhereAndOnlyAFreeDropSounds()
    {
        var seat = Add<Container>("seat", null, 3, 1);
        seat.tagName = TagName.SittingArea;
        var bed = Add<Container>("bed", null, 6, 1);
        bed.tagName = TagName.SleepingArea;
        Box(seat.gameObject);
        Box(bed.gameObject);
        Box(Go("box", null, 7, 1)).gameObject.AddComponent<Container>().DoNotAcceptAnything = true;
        var c = Fig(T.DAD, 0);
        var states = new List<S>();
        c.OnChangeState += states.Add;
        var look = c.GetComponent<SpriteRenderer>();
        var outfit = c.Outfit.container.GetComponent<SpriteRenderer>();
        var snd = SoundManager.Instance.GetComponent<AudioSource>();
        EngineDriver.Step(3);
        states.Clear();
        EngineDriver.Drag(new Vector2(0, 1), new Vector2(3, 1));
        // While still held over the seat, the figure already shows the sitting sprite and the
        // sitting hand and feet offsets, before any release.
        Assert.Equal(sit, look.sprite);
        Assert.Equal(sit, outfit.sprite);
        Assert.Equal(new Vector3(-1, -1), c.LeftHand.container.transform.localPosition);
        Assert.Equal(new Vector3(0, -1), c.Feet.container.transform.localPosition);
        EngineDriver.PointerUp();
        EngineDriver.Step();
        Assert.Equal(seat.transform, c.transform.parent);
        Assert.Equal("grab character", snd.clip.name);
        EngineDriver.Drag(new Vector2(3, 1), new Vector2(6, 1));
        Assert.Equal(sleep, outfit.sprite);
        Assert.Equal(90, c.transform.eulerAngles.z, 3);
        Assert.False(c.RightHand.container.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 2), c.Feet.container.transform.localPosition);
        EngineDriver.PointerUp();
        EngineDriver.Step();
        Drop(6, 1, 7, 1);
        Assert.Equal(stand, look.sprite);
        Assert.Equal(0, c.transform.eulerAngles.z, 3);
        Assert.Equal(new Vector3(1, 0), c.RightHand.container.transform.localPosition);
        Assert.Null(c.transform.parent);
        Assert.Equal("General Drop Sound", snd.clip.name);
        // Lifting the figure out of the seat adds a STANDING between SITTING and SLEEPING.
        Assert.Equal(new[] { S.SITTING, S.STANDING, S.SLEEPING, S.STANDING }, states);
    }

    /// <summary>
    /// All five start hidden under the layout. A frame later only the figures on screen and
    /// unlocked come back: a at (0,1), b on the bed and e on the seat, while c at x 30 and the
    /// locked d stay stored.
    /// </summary>
    [Fact]
    public void FiguresStartInMenuComeBackInTheirStanceWhenOnScreenUnlessLockedOrDroppedOnMenu()
    {
        var bed = Add<Container>("bed", null, 4, 0);
        bed.tagName = TagName.SleepingArea;
        var seat = Add<Container>("seat", null, -4, 0);
        seat.tagName = TagName.SittingArea;
        var a = Fig(T.DAD, 0);
        var b = Fig(T.MOM, 0, bed.transform);
        var e = Fig(T.GIRL, 0, seat.transform);
        var c = Fig(T.BOY, 30);
        var d = Fig(T.TEENBOY, 2);
        d.GetComponent<MenuLockItem>().IsLocked = true;
        var all = new[] { a, b, c, d, e };
        EngineDriver.Step();
        Assert.All(all, f => Assert.False(f.gameObject.activeSelf));
        Assert.All(all, f => Assert.Equal(layout.transform, f.transform.parent));
        EngineDriver.Step();
        Assert.Equal(new Vector3(0, 1), a.transform.position);
        Assert.True(a.gameObject.activeSelf);
        Assert.Equal(bed.transform, b.transform.parent);
        Assert.Equal(S.SLEEPING, b.CurrentStance);
        Assert.Equal(90, b.transform.eulerAngles.z, 3);
        Assert.False(b.Outfit.container.gameObject.activeSelf);
        Assert.Equal(shut, b.GetComponentInChildren<EyeBlinking>().GetComponent<SpriteRenderer>().sprite);
        // Taking b off the bed shows its outfit again and lets its right hand accept items.
        Drop(4, 1, -7, 1);
        Assert.True(b.Outfit.container.gameObject.activeSelf && !b.RightHand.container.DoNotAcceptAnything);
        Assert.Equal(S.SITTING, e.CurrentStance);
        Assert.False(c.gameObject.activeSelf);
        Assert.False(d.gameObject.activeSelf);
        menu.view.position = new Vector3(30, 0);
        EngineDriver.Step();
        Assert.False(a.gameObject.activeSelf);
        Assert.Equal(new Vector3(30, 1), c.transform.position);
        // A drop at y -4 counts as a drop on the menu, so c is stored again.
        Drop(30, 1, 30, -4);
        Assert.False(c.gameObject.activeSelf);
        Assert.Equal(layout.transform, c.transform.parent);
    }

    /// <summary>
    /// Dropped at x 1, the baby goes into the mother's right hand at 30 degrees. Near the father at
    /// x 5 it stays free and upright. At x -1 it goes into her left hand at 330 degrees, that is
    /// -30.
    /// </summary>
    [Fact]
    public void OnlyMotherHoldsBabyTiltedByHandOtherHandsDropIt()
    {
        var mom = Fig(T.MOM, 0);
        Fig(T.DAD, 6);
        var baby = Fig(T.BABYBOY, 3);
        EngineDriver.Step(3);
        Drop(3, 1, 1, 1);
        Assert.Equal(mom.RightHand.container.transform, baby.transform.parent);
        Assert.Equal(30, baby.transform.eulerAngles.z, 3);
        Vector3 p = baby.transform.position;
        Drop(p.x, p.y, 5, 1);
        Assert.Null(baby.transform.parent);
        Assert.Equal(0, baby.transform.eulerAngles.z, 3);
        Drop(5, 1, -1, 1);
        Assert.Equal(mom.LeftHand.container.transform, baby.transform.parent);
        Assert.Equal(330, baby.transform.eulerAngles.z, 3);
    }
}
