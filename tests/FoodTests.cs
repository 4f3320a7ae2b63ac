/*
 * Tests for food props moved by dragging: a grill that cooks meat, bottles that pour into glasses,
 * a cake that smears mouths, a chips bag and a coffee cup. Item, Slot, Glass and Mouth build each
 * prop from a collider, a PickController and the component under test, or a tagged Container that
 * receives it. Each theory runs once with a sound clip and once with none and asserts the same
 * behaviour. Only the playing check follows the clip.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zalmera;

public class FoodTests : SceneTest
{
    public FoodTests() { Add<InputManager>("in"); Add<SoundManager>("sm"); }

    static Vector2 P(float x, float y) => new Vector2(x, y);
    static void Move(Vector2 a, Vector2 b) { EngineDriver.Drag(a, b); EngineDriver.PointerUp(); EngineDriver.Step(); }
    static SpriteRenderer Sr(GameObject go, Sprite s = null) { var r = go.AddComponent<SpriteRenderer>(); r.sprite = s; return r; }
    static List<Sprite> Imgs(int n) { var l = new List<Sprite>(); for (int i = 0; i < n; i++) l.Add(Img("i" + i)); return l; }

    static T Item<T>(string n, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        var go = Go(n, parent, x, y);
        Box(go);
        go.AddComponent<PickController>();
        return go.AddComponent<T>();
    }

    static Container Slot(TagName t, float x, Transform parent = null)
    {
        var go = Go(t + "", parent, x);
        Box(go, 2, 2);
        var c = go.AddComponent<Container>();
        c.tagName = t;
        return c;
    }

    /// <summary>
    /// A glass is a FoodElement whose own renderer shows the drink. A pouring bottle sets the
    /// glass's broken_liquid renderer to the bottle's broken_liquid sprite. The glass's drinks slot
    /// refuses items.
    /// </summary>
    static FoodElement Glass(float x)
    {
        var fe = Item<FoodElement>("glass", null, x);
        fe.foodSprite = Sr(fe.gameObject);
        fe.gameObject.AddComponent<Glass>().broken_liquid = Sr(Go("bl", fe.transform));
        Slot(TagName.GlassWithDrinks, 0, fe.transform).DoNotAcceptAnything = true;
        return fe;
    }

    /// <summary>
    /// A head with a mouth slot and a hidden smut renderer. The returned renderer becomes enabled
    /// when a bite smears that mouth.
    /// </summary>
    static SpriteRenderer Mouth(float x)
    {
        var head = Go("head", null, x);
        Slot(TagName.CharMouth, 0, head.transform);
        var smut = Sr(Go("smut", head.transform));
        smut.enabled = false;
        smut.gameObject.AddComponent<CakeSmut>();
        return smut;
    }

    /// <summary>
    /// Meat on a plate at x 0, a grill slot at x 5 whose parent carries the heat sound, and a mouth
    /// at x -5. About 6.1 s on the grill moves the sprite one stage, raw to half to full. Taking
    /// the meat off keeps the stage reached but stops the sound and coal and disables the
    /// FoodElement.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void GrillCooksRawFoodInStagesAndEatingShrinksIt(bool clip)
    {
        var plate = Slot(TagName.Plate, 0);
        var grill = Slot(TagName.Grill, 5, Go("stand").transform).gameObject.AddComponent<Grill>();
        var coal = grill.sr = Sr(Go("coal", grill.transform), Img("coal"));
        coal.enabled = false;
        grill.burningCoal = Img("burn");
        grill.ps = grill.gameObject.AddComponent<ParticleSystem>();
        grill.sound1 = clip ? Clip("s") : null;
        var fe = Item<FoodElement>("meat", plate.transform);
        var bbq = fe.gameObject.AddComponent<Bbq>();
        var sr = Sr(bbq.gameObject, Img("raw"));
        bbq.halfCooked = Img("half");
        bbq.fullCooked = Img("full");
        fe.foodSprite = sr;
        fe.foodStates = Imgs(3);
        fe.currentState = 2;
        bbq.gameObject.AddComponent<PolygonCollider2D>();
        bbq.gameObject.AddComponent<RotateOnGroundHit>();
        Mouth(-5);
        EngineDriver.Drag(P(0, .4f), P(-5, 0));
        Move(P(-5, 0), P(5, 0));
        EngineDriver.Run(6.1f);
        var heat = grill.transform.parent;
        // Playing(heat) must equal clip, so with no sound1 the grill still cooks but plays
        // nothing.
        Assert.True(Playing(heat) == clip && coal.enabled);
        Assert.Equal(grill.burningCoal, coal.sprite);
        Assert.Equal(bbq.halfCooked, sr.sprite);
        Move(P(5, 0), P(0, 3));
        EngineDriver.Run(4.1f);
        Assert.False(Playing(heat) || coal.enabled || fe.enabled);
        Assert.Equal(bbq.halfCooked, sr.sprite);
        Move(P(0, 3), P(5, 0));
        Move(P(5, 0), P(0, 3));
        Move(P(0, 3), P(5, 0));
        EngineDriver.Run(6.1f);
        Assert.Equal(bbq.fullCooked, sr.sprite);
        Assert.True(coal.enabled);
        Assert.True(fe.enabled);
        Move(P(5, 0), P(0, 3));
        Move(P(0, 3), P(5, 0));
        EngineDriver.Run(2.1f);
        Assert.False(Playing(heat));
        // The meat passes the mouth twice, raw at the start and cooked here, and currentState only
        // goes from 2 to 1 over both. The sprite becomes foodStates[1] and the collider is resized
        // to 0.86 by 0.6.
        EngineDriver.Drag(P(5, 0), P(-5, 0));
        Move(P(-5, 0), P(-5, 5));
        Assert.Equal(1, fe.currentState);
        Assert.Equal(fe.foodStates[1], sr.sprite);
        Assert.Equal(new Vector2(0.86f, 0.6f), bbq.GetComponent<BoxCollider2D>().size);
        EngineDriver.Collide(bbq.gameObject, Go("ground"));
        Assert.Equal(342, bbq.transform.eulerAngles.z, 1);
    }

    /// <summary>
    /// The bottle at x 5 pours into glass a at x 0, then into g at x -3, at about one fill state
    /// per second while tilted to 270 degrees. For a, 1.1 s gives state 1 and 3.2 s gives 3, where
    /// a is full and the bottle stands up and stops its particles.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void BottlePoursUntilGlassFullOrBottleEmpty(bool clip)
    {
        var b = Item<Bottle>("bottle", null, 5);
        for (int i = 0; i < 3; i++) Sr(Go("c" + i, b.transform));
        b.ps = b.gameObject.AddComponent<ParticleSystem>();
        b.liquid = Imgs(4);
        b.emptyDrink = Img("empty");
        b.broken_liquid = Img("bl");
        b.sound1 = clip ? Clip("s") : null;
        var a = Glass(0);
        var g = Glass(-3);
        EngineDriver.Drag(P(5, 0), P(0, 0));
        EngineDriver.Run(1.1f);
        Assert.Equal(1, a.currentState);
        Assert.Equal(b.liquid[1], a.foodSprite.sprite);
        Assert.Equal(b.broken_liquid, a.GetComponent<Glass>().broken_liquid.sprite);
        Assert.Equal(270, b.transform.eulerAngles.z, 1);
        Assert.True(b.ps.isPlaying);
        EngineDriver.Run(2.1f);
        Assert.Equal(3, a.currentState);
        Assert.Equal(0, b.transform.eulerAngles.z, 1);
        Assert.False(b.ps.isPlaying);
        // Over g, 2.1 s gives state 2. Lifted away for 1.1 s, the state holds. Back over g, one
        // more second fills g to 3 and empties the bottle: its first child shows emptyDrink and
        // its second child is hidden.
        EngineDriver.PointerMove(P(-3, 0));
        EngineDriver.Run(2.1f);
        EngineDriver.PointerMove(P(-3, 5));
        EngineDriver.Run(1.1f);
        Assert.Equal(2, g.currentState);
        Assert.Equal(0, b.transform.eulerAngles.z, 1);
        EngineDriver.PointerMove(P(-3, 0));
        EngineDriver.Run(1.1f);
        Assert.Equal(3, g.currentState);
        Assert.Equal(b.emptyDrink, b.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
        Assert.False(b.transform.GetChild(1).gameObject.activeSelf);
    }

    /// <summary>
    /// The juice starts at state 2 and shows liquidStates[2] after one frame. Pouring for 3.1 s
    /// raises the juice to 4 while the glass reaches only 2, and then the juice stands upright.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void JuicePoursFromItsStartingStateUpTo4(bool clip)
    {
        var b = Item<BottleJuice>("juice", null, 5);
        b.ps = b.gameObject.AddComponent<ParticleSystem>();
        b.liquid = Imgs(4);
        b.liquidStates = Imgs(5);
        b.liquidSprite = Sr(b.gameObject);
        b.broken_liquid = Img("bl");
        b.sound1 = clip ? Clip("s") : null;
        b.currentState = 2;
        var g = Glass(0);
        EngineDriver.Step();
        Assert.Equal(b.liquidStates[2], b.liquidSprite.sprite);
        EngineDriver.Drag(P(5, 0), P(0, 0));
        EngineDriver.Run(3.1f);
        Assert.Equal(2, g.currentState);
        Assert.Equal(b.liquidStates[4], b.liquidSprite.sprite);
        Assert.Equal(0, b.transform.eulerAngles.z, 1);
    }

    /// <summary>
    /// Cake at x 5, with mouths at x 0 and x -4. The first mouth is smeared at once and the cake
    /// goes from 2 to 1. After its smut is reset, three more frames over that mouth do not smear it
    /// again. The second mouth is smeared and takes the cake to 0.
    /// </summary>
    [Fact]
    public void EachCakeBiteSmearsThatMouthOnce()
    {
        var cake = Item<Cake>("cake", null, 5);
        var fe = cake.gameObject.AddComponent<FoodElement>();
        fe.foodStates = Imgs(3);
        fe.currentState = 2;
        fe.foodSprite = Sr(cake.gameObject);
        var s1 = Mouth(0);
        var s2 = Mouth(-4);
        EngineDriver.Drag(P(5, 0), P(0, 0));
        Assert.True(s1.enabled);
        Assert.False(s2.enabled);
        Assert.Equal(1, fe.currentState);
        s1.enabled = false;
        EngineDriver.Step(3);
        EngineDriver.PointerMove(P(-4, 0));
        EngineDriver.Step(2);
        Assert.False(s1.enabled);
        Assert.True(s2.enabled);
        Assert.Equal(0, fe.currentState);
    }

    /// <summary>
    /// The first tap only opens the bag. The second tap and a drag hand out a chip, which the drag
    /// carries to x 3. The third tap turns the bag to trash.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void ChipsBagOpensHandsOutChipsThenIsTrash(bool clip)
    {
        var bag = Item<ChipsOpener>("bag");
        var sr = Sr(bag.gameObject, Img("closed"));
        bag.openedSprite = Img("open");
        bag.trashSprite = Img("trash");
        bag.sound1 = clip ? Clip("s") : null;
        var sp = Go("sp", bag.transform);
        sp.SetActive(false);
        var os = sp.AddComponent<ObjectSpawner>();
        os.spawnObject = Item<SpriteRenderer>("chip", null, 20).gameObject;
        os.spawnObject.GetComponent<SpriteRenderer>().sortingOrder = 1;
        os.nrOfSpawns = 2;
        GameObject chip = null;
        os.OnObjSpawn += c => chip = c;
        EngineDriver.Tap(P(0, 0));
        Assert.Equal(bag.openedSprite, sr.sprite);
        Assert.Null(chip);
        EngineDriver.Tap(P(0, 0));
        Move(P(0, 0), P(3, 0));
        Assert.Equal(3, chip.transform.position.x, 2);
        Assert.Equal(bag.openedSprite, sr.sprite);
        EngineDriver.Tap(P(0, 0));
        Assert.Equal(bag.trashSprite, sr.sprite);
    }

    /// <summary>
    /// Cup at (0,5), a right-hand slot at x 5, a locker at x 10, and ground and shelf objects on
    /// layers 8 and 9. In the hand the cup is mirrored to scale x -1. In the locker its pouring
    /// container is hidden, and it shows again once the cup is lifted out.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void CoffeeCupBreaksFromHighFallAndFades(bool clip)
    {
        var cup = Item<CoffeeCup>("cup", null, 0, 5);
        cup.gameObject.AddComponent<FoodElement>();
        cup.pouringContainer = Go("pour", cup.transform);
        cup.notBroken = Go("whole", cup.transform);
        cup.broken = Go("broken", cup.transform);
        var piece = Sr(Go("piece", cup.broken.transform));
        cup.broken.SetActive(false);
        cup.broken_liquid = Sr(cup.gameObject);
        cup.sound1 = clip ? Clip("s") : null;
        Slot(TagName.CharHandR, 5);
        Slot(TagName.Locker, 10);
        var ground = Go("ground");
        ground.layer = 8;
        var shelf = Go("shelf");
        shelf.layer = 9;
        Move(P(0, 5), P(5, 0));
        Assert.Equal(-1, cup.transform.localScale.x);
        Move(P(5, 0), P(10, 0));
        Assert.False(cup.pouringContainer.activeSelf);
        Move(P(10, 0), P(10, 6));
        Assert.True(cup.pouringContainer.activeSelf);
        // Neither the ground hit at y 3 nor the shelf hit at y 2 breaks the cup. The next ground
        // hit does: it switches to the broken pieces and plays the clip when there is one.
        cup.transform.position = new Vector3(10, 3, 0);
        EngineDriver.Collide(cup.gameObject, ground);
        cup.transform.position = new Vector3(10, 2, 0);
        EngineDriver.Collide(cup.gameObject, shelf);
        Assert.True(cup.notBroken.activeSelf);
        EngineDriver.Collide(cup.gameObject, ground);
        Assert.False(cup.notBroken.activeSelf);
        Assert.True(cup.broken.activeSelf && Playing(cup) == clip);
        // The pieces fade: after 3 s their alpha is between 0.3 and 0.7, and by 4.1 s the cup
        // object is gone.
        EngineDriver.Run(3);
        Assert.InRange(piece.color.a, 0.3f, 0.7f);
        EngineDriver.Run(1.1f);
        Assert.True(!cup);
    }
}
