/*
 * Provides the base fixture and factory helpers that the prop and video tests use to build scenes
 * from bare game objects. The engine is reset whenever a test instance is built. Script errors
 * recorded by EngineDriver fail the test in Dispose. Test parallelization is off for the whole
 * assembly, so tests never drive the shared engine at the same time.
 */
using UnityEngine;
using Xunit;
using Zalmera;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Small scene builders for the tests; each test class starts from an empty scene, and a test fails when a script threw.
public abstract class SceneTest : System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one.
    /// </summary>
    protected SceneTest() { EngineDriver.Reset(); }

    /// <summary>
    /// xUnit calls Dispose after each test, so errors from that test alone are checked.
    /// </summary>
    public void Dispose() => Assert.Empty(EngineDriver.Errors);

    /// <summary>
    /// With a null parent the object sits at the root, so its local position is also its world
    /// position.
    /// </summary>
    protected static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    protected static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component => Go(name, parent, x, y).AddComponent<T>();

    /// <summary>
    /// The box is 1x1 by default, and the collider is returned so callers can enable or disable it.
    /// </summary>
    protected static BoxCollider2D Box(GameObject go, float w = 1, float h = 1)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        return box;
    }

    protected static Sprite Img(string name, int w = 100, int h = 100)
    {
        // Uses the whole texture as the sprite rect, with a centred pivot.
        Sprite s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    // The prefab of a figure's spot.
    protected static GameObject Spot()
    {
        var vis = Go("visibility");
        vis.AddComponent<Visibiliti>();
        vis.SetActive(false);
        return vis;
    }

    // A figure at (x, 1) with its ten slots (hands boxed at x-1 and x+1), outfit clothing, mask, oxygen socket and eyes.
    protected static CharController Figure(CharController.CharacterType type, float x, Transform parent, GameObject vis)
    {
        var go = Go("fig", parent, x, 1);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<PolygonCollider2D>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<MenuLockItem>();
        go.AddComponent<PickController>();
        var c = go.AddComponent<CharController>();
        c.ppPlay = Add<PingPongPlay>("body", go.transform);
        // Reflection creates one container per public CharContainer field. Only LeftHand and
        // RightHand get an x offset of -1 or +1, a box and a hand tag, and Feet hangs under an
        // extra "legs" child.
        foreach (var f in typeof(CharController).GetFields())
            if (f.FieldType == typeof(CharController.CharContainer))
            {
                float hx = f.Name == "LeftHand" ? -1 : f.Name == "RightHand" ? 1 : 0;
                var k = Add<Container>(f.Name, f.Name == "Feet" ? Go("legs", go.transform).transform : go.transform, hx);
                if (hx != 0)
                {
                    Box(k.gameObject);
                    k.tagName = hx < 0 ? TagName.CharHandL : TagName.CharHandR;
                }
                // The sit offset reuses the hand's x offset with y -1; the sleep offset is (0, 2)
                // for every slot.
                f.SetValue(c, new CharController.CharContainer { container = k, sitOffset = new Vector3(hx, -1), sleepOffset = new Vector3(0, 2) });
            }
        c.Outfit.container.gameObject.AddComponent<Clothing>().gameObject.AddComponent<SpriteRenderer>();
        Add<Container>("mask", go.transform).gameObject.AddComponent<MaskOnChar>();
        Add<Container>("oxygen", go.transform).gameObject.AddComponent<OxygenCilinderSocket>();
        Add<EyeBlinking>("eyes", go.transform).gameObject.AddComponent<SpriteRenderer>();
        c.CharType = type;
        c.visibilityPrefab = vis;
        return c;
    }

    protected static AudioSource[] Sounds(Component c) => c.GetComponentsInChildren<AudioSource>();

    // Whether the i-th sound object under c plays; a prop without clips has none.
    protected static bool Playing(Component c, int i = 0)
    {
        var s = Sounds(c);
        // The index is checked first, so an i past the count returns false instead of throwing.
        return i < s.Length && s[i].isPlaying;
    }

    /// <summary>
    /// Creates seconds * 1000 mono samples at 1000 Hz, so the sample count equals the length in
    /// milliseconds. For example, 0.03 s gives 30 samples; partial milliseconds are truncated.
    /// </summary>
    protected static AudioClip Clip(string name, float seconds = 1) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
}
