/*
 * Checks that an object handed back to the pool is returned as the same instance on the next
 * request. It comes back active, placed at the new position, and started a second time.
 */
using UnityEngine;
using Xunit;

public class PoolTests : EngineTest
{
    class Shell : MonoBehaviour
    {
        public int starts;
        void Start() { starts++; }
    }

    [Fact]
    public void APooledObjectIsRecycledAndStartedAgainWhereItIsAskedFor()
    {
        GameObject prefab = new GameObject("Shell");
        prefab.AddComponent<Shell>();
        GameObject first = ObjectPoolManager.createPooled(prefab, Vector3.zero, Quaternion.identity);
        // This step runs Start once, so the count of 2 at the end shows that reuse ran Start
        // again.
        Engine.Step();

        ObjectPoolManager.destroyPooled(first);
        Assert.False(first.active);
        GameObject second = ObjectPoolManager.createPooled(prefab, Vector3.right, Quaternion.identity);

        Assert.Same(first, second);
        Assert.True(second.active);
        Assert.Equal(Vector3.right, second.transform.position);
        Assert.Equal(2, second.GetComponent<Shell>().starts);
    }
}
