using UnityEngine;

/// <summary>
/// Static helpers to load prefabs from Resources, instantiate them and find scene objects by type or tag.
/// </summary>
public class GameObjectUtil
{
    private GameObjectUtil() { }

    /// <summary>
    /// Loads a prefab under Resources; null when the path holds none.
    /// </summary>
    public static Transform LoadGameObject(string path)
    {
        GameObject go = Resources.Load(path) as GameObject;
        return go == null ? null : go.transform;
    }

    public static Transform InstantiateObject(Transform prefab)
    {
        return Object.Instantiate(prefab.gameObject).transform;
    }

    /// <summary>
    /// Instantiates under parent at local zero with scale one, and puts the whole copy on the given layer.
    /// </summary>
    public static Transform InstantiateObject(Transform prefab, Transform parent, LayerMaskEnum layer)
    {
        Transform t = InstantiateObject(prefab);
        t.parent = parent;
        t.localPosition = Vector3.zero;
        t.localEulerAngles = Vector3.zero;
        t.localScale = Vector3.one;
        SetLayer(t, (int)layer);
        return t;
    }

    public static T FindObjectByType<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    public static T[] FindObjectsByType<T>() where T : Object
    {
        return Object.FindObjectsOfType<T>();
    }

    /// <summary>
    /// The first object with the tag, or null.
    /// </summary>
    public static Transform FindTransformWithTag(GameTagEnum tag)
    {
        GameObject go = GameObject.FindGameObjectWithTag(tag.ToString());
        return go == null ? null : go.transform;
    }

    /// <summary>
    /// Sets the active state of the object and all its children.
    /// </summary>
    public static void ActiveChildren(GameObject go, bool state)
    {
        if (go == null)
        {
            return;
        }
        foreach (Transform child in go.transform)
        {
            ActiveChildren(child.gameObject, state);
        }
        go.SetActive(state);
    }

    private static void SetLayer(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        foreach (Transform child in t)
        {
            SetLayer(child, layer);
        }
    }
}
