using System;
using UnityEngine;

// A prefab set in the inspector together with the place where its copy goes.
[Serializable]
public class ChildPrefab
{
    public GameObject prefab;
    public Transform parent;

    public T create<T>() where T : Component
    {
        GameObject obj = parent != null ? UnityEngine.Object.Instantiate(prefab, parent) : UnityEngine.Object.Instantiate(prefab);
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public static bool isValid(ChildPrefab childPrefab)
    {
        return childPrefab != null && childPrefab.prefab != null;
    }
}
