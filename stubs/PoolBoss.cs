// Stand-in for the PoolBoss object-pool asset.
using System.Collections.Generic;
using UnityEngine;

public static class PoolBoss
{
    public static Dictionary<string, Transform> Items = new Dictionary<string, Transform>();
    static List<Transform> despawned = new List<Transform>();

    public static Transform SpawnInPool(string itemName, Vector3 position, Quaternion rotation)
    {
        Transform item = despawned.Find(t => t.name == itemName);
        if (item != null) despawned.Remove(item);
        else item = Object.Instantiate(Items[itemName].gameObject, null).transform;
        item.gameObject.SetActive(true);
        item.position = position;
        item.rotation = rotation;
        return item;
    }

    public static void Despawn(Transform item)
    {
        item.gameObject.SetActive(false);
        item.SetParent(null);
        despawned.Add(item);
    }
}
