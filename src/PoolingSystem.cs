using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A simple object pool
public class ObjectPool
{
    public GameObject prefab; // Which prefab this pool is for
    public Queue<GameObject> pool; // The object pool

    public ObjectPool()
    {
        pool = new Queue<GameObject>();
    }

    // How many items are in our pool
    public int Count
    {
        get { return pool.Count; }
    }

    /// <summary>
    /// Reused objects get Start sent again so they reinitialise like fresh ones; Awake does not run
    /// again on reuse.
    /// </summary>
    public GameObject instantiate(Vector3 position, Quaternion rotation)
    {
        GameObject obj;

        if (pool.Count == 0)
        {
            // Create new GameObjects if the pool is empty
            obj = Object.Instantiate(prefab, position, rotation) as GameObject;
        }
        else
        {
            // Otherwise just grab the next one from the list
            obj = pool.Dequeue();

            // Make sure our parent is empty since the pool's parent is ObjectPoolManager
            obj.transform.parent = null;
            obj.transform.position = position;
            obj.transform.rotation = rotation;


            // Set it to active and invoke the Start function so it works the same as 
            // Instantiate()
            obj.SetActiveRecursively(true);
            // DontRequireReceiver avoids an error when the object has no Start method.
            obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
        }

        return obj;
    }

    /// <summary>
    /// Recycled objects wait inactive under the manager, which its Start moves to z 5000.
    /// </summary>
    public void recycle(GameObject obj)
    {
        // Disable the object and re-parent it to the pool
        obj.SetActiveRecursively(false);
        obj.transform.parent = ObjectPoolManager.instance.gameObject.transform;
        pool.Enqueue(obj);
    }
}

// A simple object pooling manager
public class ObjectPoolManager : MonoBehaviour
{
    // Map a prefab to an ObjectPool - note that this isn't part of the ObjectPool object
    // since instances need to lookup their ObjectPool by their prefab
    Dictionary<GameObject, ObjectPool> prefab2pool;

    // Singleton plumbing
    static ObjectPoolManager _instance = null;
    /// <summary>
    /// Found or created on first use; AddComponent runs Awake at once, so both dictionaries exist
    /// before the first internalCreate.
    /// </summary>
    public static ObjectPoolManager instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(ObjectPoolManager)) as ObjectPoolManager;
                if (!_instance)
                {
                    // Make an empty GameObject if one doesn't already exist
                    GameObject obj = new GameObject("ObjectPoolManager");
                    _instance = obj.AddComponent<ObjectPoolManager>();
                }
            }

            return _instance;
        }
    }

    // Parent all instances far away in the Z-direction
    void Start()
    {
        transform.position = Vector3.forward * 5000f;
    }

    // Clean up in OnApplicationQuit because singletons persist between levels
    void OnApplicationQuit() { _instance = null; }


    // External interface
    public static GameObject createPooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return instance.internalCreate(prefab, position, rotation);
    }
    public static void destroyPooled(GameObject obj)
    {
        // Uses _instance rather than instance, so createPooled or instance must already have been
        // called, otherwise this throws on null.
        _instance.internalDestroy(obj);
    }
    public static void destroyPooled(GameObject obj, float delay)
    {
        // Recycle the object after a delay using a coroutine
        _instance.StartCoroutine(_instance.internalDestroy(obj, delay));
    }

    // Initial set-up
    void Awake()
    {
        prefab2pool = new Dictionary<GameObject, ObjectPool>();
        instance2pool = new Dictionary<GameObject, ObjectPool>();
    }

    ObjectPool createPool(GameObject prefab)
    {
        ObjectPool pool = new ObjectPool();
        pool.prefab = prefab;
        return pool;
    }

    // Map instances to the object pool that they came from
    Dictionary<GameObject, ObjectPool> instance2pool;

    // Internal functions
    GameObject internalCreate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectPool pool;

        // Pools are keyed by prefab reference, so two different prefab assets never share a pool.
        if (!prefab2pool.ContainsKey(prefab))
        {
            // Create a new pool if it doesn't already exist
            pool = createPool(prefab);
            prefab2pool[prefab] = pool;
        }
        else
        {
            pool = prefab2pool[prefab];
        }

        // Get an instance from the pool
        GameObject obj = pool.instantiate(position, rotation);

        // Save the instance in our map of instances to ObjectPool instances
        instance2pool[obj] = pool;

        return obj;
    }

    void internalDestroy(GameObject obj)
    {
        if (instance2pool.ContainsKey(obj))
        {
            // Find out which pool the instance came from
            ObjectPool pool = instance2pool[obj];

            // Recycle it
            pool.recycle(obj);
        }
        else
        {
            // If we're unfamiliar with the object, don't pool it
            Debug.LogWarning("Destroying non-pooled object " + obj.name);
            Object.Destroy(obj);
        }
    }

    // Wait for the delay, then recycle the object
    IEnumerator internalDestroy(GameObject obj, float delay)
    {
        // WaitForSeconds counts scaled time; the coroutine runs on the manager, so it still fires
        // after obj has been deactivated.
        yield return new WaitForSeconds(delay);
        internalDestroy(obj);
    }
}
