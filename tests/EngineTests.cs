/*
 * Two component tests: a cloud that drifts left and jumps back to startingX with a new speed, and
 * SphereMirror, which rewrites a mesh's UVs.
 */
using UnityEngine;
using Xunit;
using Zalmera;

public class EngineTests : SceneTest
{
    [Fact]
    public void CloudDriftsLeftAndWrapsToStartWithNewSpeed()
    {
        var cloud = Add<CloudMotion>("cloud", null, 0, 3);
        cloud.startingX = 29.1f;
        EngineDriver.Step(2);
        float x1 = cloud.transform.localPosition.x;
        EngineDriver.Step();
        float speed = x1 - cloud.transform.localPosition.x;
        Assert.InRange(speed, 0.001f, 0.01f);
        // From x -2.2995, one frame puts the cloud back at x 29.1 with y kept at 3, and the next
        // frame moves it left again by a small amount.
        cloud.transform.localPosition = new Vector3(-2.2995f, 3, 0);
        EngineDriver.Step();
        Assert.Equal(29.1f, cloud.transform.localPosition.x, 3);
        Assert.Equal(3f, cloud.transform.localPosition.y);
        EngineDriver.Step();
        Assert.InRange(29.1f - cloud.transform.localPosition.x, 0.001f, 0.01f);
    }

    [Fact]
    public void SphereMirrorFlipsUAndKeepsV()
    {
        var filter = Add<MeshFilter>("sphere");
        filter.mesh.uv = new[] { new Vector2(0.25f, 0.1f), new Vector2(1, 0.9f) };
        filter.gameObject.AddComponent<SphereMirror>();
        EngineDriver.Step();
        // u becomes 1 - u, so 0.25 gives 0.75 and 1 gives 0, while v is unchanged.
        Assert.Equal(new[] { new Vector2(0.75f, 0.1f), new Vector2(0, 0.9f) }, filter.mesh.uv);
    }
}
