/*
 * Tests that RectMaskEffect's wipe calls endCallback exactly once when its time runs out, and that
 * it leaves the mesh fully wiped.
 */
using UnityEngine;
using Xunit;

public class MaskTests : EngineTest
{
    [Fact]
    public void AWipeRaisesItsEndOnceAfterItsTime()
    {
        GameObject bar = new GameObject("Bar");
        bar.AddComponent<MeshFilter>();
        RectMaskEffect mask = bar.AddComponent<RectMaskEffect>();
        mask.maskType = RectMaskEffect.MaskType.LToR;
        int ends = 0;
        mask.endCallback += () => ends++;

        mask.StartEffect(2f);
        // At 1.9 seconds the 2 second wipe has not ended, and at 2.1 seconds it has; one more
        // second shows that the callback does not fire again.
        Engine.RunFor(1.9f);
        Assert.Equal(0, ends);
        Engine.RunFor(0.2f);
        Assert.Equal(1, ends);
        // Wiped from left to right: the left edge has reached the right one.
        Assert.Equal(mask.halfWidth, bar.GetComponent<MeshFilter>().mesh.vertices[7].x, 3);
        Engine.RunFor(1f);
        Assert.Equal(1, ends);
    }
}
