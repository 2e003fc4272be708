// Stand-in for EasyTouch: static gesture events, raised by the host through the Raise* calls (no touch screen).
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    public enum SwipeType
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    public delegate void GestureHandler(Gesture gesture);

    public static event GestureHandler On_TouchStart;
    public static event GestureHandler On_TouchDown;
    public static event GestureHandler On_TouchUp;
    public static event GestureHandler On_SimpleTap;
    public static event GestureHandler On_DragStart;
    public static event GestureHandler On_Drag;
    public static event GestureHandler On_SwipeStart;
    public static event GestureHandler On_Swipe;
    public static event GestureHandler On_SwipeEnd;

    private static EasyTouch _instance;
    private static Vector2 _fingerPosition;

    public List<ECamera> touchCameras = new List<ECamera> { new ECamera(null, false) };

    public static EasyTouch instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("EasyTouch");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<EasyTouch>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>Screen position of the last raised gesture.</summary>
    public static Vector2 GetFingerPosition(int fingerIndex)
    {
        return _fingerPosition;
    }

    public static void SetCamera(Camera cam, bool guiCamera)
    {
        foreach (ECamera e in instance.touchCameras)
        {
            if (e.camera == cam)
            {
                e.guiCamera = guiCamera;
                return;
            }
        }
        instance.touchCameras.Add(new ECamera(cam, guiCamera));
    }

    /// <summary>
    /// For the host: the object whose active 2-D collider (within layerMask) covers the world
    /// point, the one nearest the camera (lowest z) when several do; null when none.
    /// </summary>
    public static GameObject PickObjectAt(Vector3 worldPoint, int layerMask = Physics2D.DefaultRaycastLayers)
    {
        GameObject best = null;
        float bestZ = float.MaxValue;
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(worldPoint, Vector2.zero, float.PositiveInfinity, layerMask))
        {
            if (hit.collider == null)
            {
                continue;
            }
            GameObject go = hit.collider.gameObject;
            float z = go.transform.position.z;
            if (best == null || z < bestZ)
            {
                best = go;
                bestZ = z;
            }
        }
        return best;
    }

    public static void RaiseSimpleTap(Gesture gesture)
    {
        Raise(On_SimpleTap, gesture);
    }

    public static void RaiseDragStart(Gesture gesture)
    {
        Raise(On_DragStart, gesture);
    }

    public static void RaiseDrag(Gesture gesture)
    {
        Raise(On_Drag, gesture);
    }

    /// <summary>Each handler is called in turn; one that throws is logged and the rest still run.</summary>
    private static void Raise(GestureHandler handlers, Gesture gesture)
    {
        _fingerPosition = gesture.position;
        if (handlers == null)
        {
            return;
        }
        foreach (Delegate handler in handlers.GetInvocationList())
        {
            // Handlers of destroyed components (left by an engine reset) are skipped.
            UnityEngine.Object owner = handler.Target as UnityEngine.Object;
            if (!ReferenceEquals(owner, null) && owner == null)
            {
                continue;
            }
            try
            {
                ((GestureHandler)handler)(gesture);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
}
