using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Small scene builders for the tests; each test class starts from an empty scene, and a test fails when a script threw.
public abstract class SceneTest : System.IDisposable
{
    protected SceneTest() { EngineDriver.Reset(); }

    public void Dispose() => Assert.Empty(EngineDriver.Errors);

    protected static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    protected static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component => Go(name, parent, x, y).AddComponent<T>();

    protected static BoxCollider2D Box(GameObject go, float w = 1, float h = 1)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        return box;
    }

    protected static Sprite Img(string name, int w = 100, int h = 100)
    {
        Sprite s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    protected static AudioClip Clip(string name, float seconds = 1) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
}
