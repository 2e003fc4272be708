/*
 * Wraps Unity 2D physics raycasts and Scene-view debug lines for one object. The single-hit
 * methods return the first RaycastHit2D from Physics2D.Raycast, and the All variants return every
 * hit from Physics2D.RaycastAll; both filter by the caller's layer mask. Forward casts follow the
 * transform's forward vector with unlimited length. The axis and diagonal casts take a length and,
 * except the origin-free All variants, an explicit origin. The position is cached in Awake and
 * refreshed every Update for the one debug draw that takes no origin.
 */
using UnityEngine;

public class RayCaster : MonoBehaviour {

    /// <summary>
    /// Set in Awake; methods that read it must not be called before Awake runs.
    /// </summary>
    private Transform _transform;
    /// <summary>
    /// Origin used by CastRayDownDebug(float), copied from the position in Awake and again on every
    /// Update.
    /// </summary>
    private Vector3 _from;

    /// <summary>
    /// Gates every Debug method below; the casts themselves ignore it.
    /// </summary>
    public bool showDebug = true;
    
	void Awake () {
        _transform = transform;
        _from = _transform.position;
	}
	

	void Update () {
        _from = _transform.position;
    }
    
    public RaycastHit2D CastRayForward (int layerMask) {
        // The Vector3 position and forward convert to Vector2 by dropping z, so only the x and y
        // parts of forward steer the ray. When nothing is hit, the returned struct has a null
        // collider.
        RaycastHit2D hit = Physics2D.Raycast (_transform.position, _transform.forward, Mathf.Infinity, layerMask);
        return hit;
    }

    public RaycastHit2D CastRayForward(Vector3 castPoint, int layerMask)
    {
        // The ray starts at castPoint but still points along this object's forward vector.
        RaycastHit2D hit = Physics2D.Raycast(castPoint, _transform.forward, Mathf.Infinity, layerMask);
        return hit;
    }


    public RaycastHit2D[] CastRayForwardAll(int layerMask) {
        // The All variants return every hit on the masked layers along the ray instead of only the
        // first; an empty array means nothing was hit.
        RaycastHit2D[] hits = Physics2D.RaycastAll(_transform.position, _transform.forward, Mathf.Infinity, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayForwardAll(Transform castTrans, int layerMask) {
        // Takes both the origin and the direction from castTrans instead of this object.
        RaycastHit2D[] hits = Physics2D.RaycastAll(castTrans.position, castTrans.forward, Mathf.Infinity, layerMask);
        return hits;
    }

    public RaycastHit2D EditorCastRayForward(int layerMask) {
        // Reads transform directly instead of the cached field, so it does not depend on Awake
        // having run, for example in edit mode.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.forward, Mathf.Infinity, layerMask);
        return hit;
    }

    public RaycastHit2D CastRayDown(Vector3 castPoint, float rayLength, int layerMask) {
        // -Vector2.up is (0,-1), so a rayLength of 20 searches from castPoint to 20 units below
        // it.
        RaycastHit2D hit = Physics2D.Raycast(castPoint, -Vector2.up, rayLength, layerMask);
        return hit;
    }

    public RaycastHit2D CastRayUp(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D hit = Physics2D.Raycast(castPoint, Vector2.up, rayLength, layerMask);
        return hit;
    }
    
    public RaycastHit2D CastRayRight(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D hit = Physics2D.Raycast(castPoint, Vector2.right, rayLength, layerMask);
        return hit;
    }

    public RaycastHit2D CastRayLeft(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D hit = Physics2D.Raycast(castPoint, -Vector2.right, rayLength, layerMask);
        return hit;
    }

    public RaycastHit2D[] CastRayDownAll(float rayLength, int layerMask) {
        // Starts from the object's own position; the overload below takes an explicit origin
        // instead.
        RaycastHit2D[] hits = Physics2D.RaycastAll(_transform.position, -Vector2.up, rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayDownAll(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, -Vector2.up, rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayUpAll(float rayLength, int layerMask) {
        RaycastHit2D[] hits = Physics2D.RaycastAll(_transform.position, Vector2.up, rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayUpAll(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, Vector2.up, rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayRightAll(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, Vector2.right, rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayLeftAll(Vector3 castPoint, float rayLength, int layerMask) {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, -Vector2.right, rayLength, layerMask);
        return hits;
    }
    
    public RaycastHit2D CastRayLeftDown(Vector3 castPoint, float rayLength, int layerMask)
    {
        // The direction (-1,-1) points halfway between left and down; the other diagonals flip the
        // signs in the same way.
        RaycastHit2D hit = Physics2D.Raycast(castPoint, new Vector2(-1, -1), rayLength, layerMask);
        return hit;
    }

    public RaycastHit2D CastRayRightDown(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D hit = Physics2D.Raycast(castPoint, new Vector2(1, -1), rayLength, layerMask);
        return hit;
    }

    public RaycastHit2D[] CastRayLeftDownAll(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, new Vector2(-1, -1), rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayRightDownAll(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, new Vector2(1, -1), rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D[] CastRayLeftUpAll(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, new Vector2(-1, 1), rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D CastRayLeftUp(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D hit = Physics2D.Raycast(castPoint, new Vector2(-1, 1), rayLength, layerMask);
        return hit;
    }

    public RaycastHit2D[] CastRayRightUpAll(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(castPoint, new Vector2(1, 1), rayLength, layerMask);
        return hits;
    }

    public RaycastHit2D CastRayRightUp(Vector3 castPoint, float rayLength, int layerMask)
    {
        RaycastHit2D hit = Physics2D.Raycast(castPoint, new Vector2(1, 1), rayLength, layerMask);
        return hit;
    }

    public void CastRayRightDebug(Vector3 castPoint, float rayLength) {
        if (showDebug) {
	        // Debug.DrawRay lines last one frame by default, so the caller must call this every
	        // frame to keep the line visible.
	        Debug.DrawRay(castPoint, Vector2.right * rayLength, Color.cyan);
        }
	}

    public void CastRayLeftDebug(Vector3 castPoint, float rayLength) {
        if (showDebug) {
            Debug.DrawRay(castPoint, -Vector2.right * rayLength, Color.cyan);
        }
    }

    public void CastRayUpDebug (Vector3 castPoint, float rayLength) {
        if (showDebug) {
	        Debug.DrawRay(castPoint, Vector2.up * rayLength, Color.blue);
        }
	}

    public void CastRayDownDebug (float rayLength) {
        if (showDebug) {
	        // Starts at the cached _from instead of a parameter, which is the position at the last
	        // Awake or Update.
	        Debug.DrawRay(_from, -Vector3.up * rayLength, Color.red);
        }
	}

    public void CastRayDownDebug(Vector3 castPoint, float rayLength)
    {
        if (showDebug)
        {
            Debug.DrawRay(castPoint, -Vector3.up * rayLength, Color.red);
        }
    }

    public void CastRayLeftDownDebug (Vector3 castPoint, float rayLength) {
        if (showDebug) {
	        // The drawn vector is the direction scaled by rayLength, so a rayLength of 2 draws to
	        // castPoint plus (-2,-2).
	        Debug.DrawRay(castPoint, new Vector2(-1,-1) * rayLength, Color.blue);
        }
	}
    
    public void CastRayRightDownDebug (Vector3 castPoint, float rayLength) {
        if (showDebug) {
	        Debug.DrawRay(castPoint, new Vector2(1, -1) * rayLength, Color.blue);
        }
	}
}
