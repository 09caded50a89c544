/*
 * Keeps a fixed set of prefab copies for reuse. createPool fills the idle list with inactive
 * instances, get activates one and moves it to the checked-out list, and putBack reverses that.
 * Nothing adds to the pool except createPool, so get returns null once every object is checked
 * out.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{

    private List<GameObject> objectPool = new List<GameObject>(),
        outOfPool = new List<GameObject>();

    public void createPool(int size, GameObject prefab, Transform parent)
    {
        for (int i = 0; i < size; i++)
        {
            GameObject newObject = Instantiate(prefab, parent);
            newObject.SetActive(false);
            objectPool.Add(newObject);
        }
    }

    public void destroyPool()
    {
        // Returning checked-out objects first means they are destroyed along with the idle ones.
        reclaimAllOutOfPool();
        foreach (GameObject obj in objectPool)
        {
            Destroy(obj);
        }
        objectPool.Clear();
    }

    public GameObject get()
    {
        if (objectPool.Count == 0)
        {
            Debug.Log("No objects left in pool!  Increase size.");
            return null;
        }

        GameObject newObject = objectPool[objectPool.Count - 1];
        newObject.SetActive(true);
        outOfPool.Add(newObject);
        objectPool.Remove(newObject);
        return newObject;
    }

    public void putBack(GameObject obj)
    {
        outOfPool.Remove(obj);
        obj.SetActive(false);
        objectPool.Add(obj);
    }

    public void reclaimAllOutOfPool()
    {
        // Walks backward because putBack removes each entry from this list while it loops.
        for (int i = outOfPool.Count - 1; i >= 0; i--)
        {
            putBack(outOfPool[i]);
        }
    }
}
