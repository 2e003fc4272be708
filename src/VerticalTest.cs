/*
 * Debug harness that acts on tiles found with the RayCaster when number keys are released. Key 2
 * puts every tile above and below into the drop state. Keys 3, 4, 0 and 9 convert the tile hit by
 * a forward ray into a horizontal, vertical, five or T special. ProcessKey instead destroys the
 * tiles along the vertical rays, using a special-destroy score.
 */
using UnityEngine;

public class VerticalTest : MonoBehaviour {

    private RayCaster _rayCaster;
    private int _tLayerMask;

    /// <summary>
    /// Ray origins half a unit above and below this object; only InitRay sets them, and before that
    /// they hold Vector3.zero.
    /// </summary>
    private Vector3 up, down;


    void Awake () {
        // GetComponentInChildren also checks this object itself; the tile layer mask limits every
        // cast here to tiles.
        _rayCaster = GetComponentInChildren<RayCaster>();
        _tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
    }
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyUp(KeyCode.Alpha1)) {
        }

        if (Input.GetKeyUp(KeyCode.Alpha2)) {
	        TriggerDropUpwards();
        }

        if (Input.GetKeyUp(KeyCode.Alpha3)) {
            TriggerTileToSpecialH();
        }

        if (Input.GetKeyUp(KeyCode.Alpha4)) {
            TriggerTileToSpecialV();
        }

        if (Input.GetKeyUp(KeyCode.Alpha0))
        {
            TriggerTileToSpecialFive();
        }

        if (Input.GetKeyUp(KeyCode.Alpha9))
        {
            TriggerTileToSpecialT();
        }
        

    }

    void ProcessKey () {
        InitRay();

        // One state object carries the configured destroySpecial score and is passed to every tile
        // destroyed in this call.
        TileStateData stateData = new TileStateData();
        stateData.score = ConfigContext.Instance.configFiles.scorePoint.destroySpecial;

	    
        // Each ray reaches 20 units from its origin. With the object at y 0, the rays search 0.5
        // to 20.5 and -0.5 to -20.5, so neither starts at the object's centre.
        RaycastHit2D[] hitsUp = _rayCaster.CastRayUpAll(up, 20.0f, _tLayerMask);
        for (int i = 0; i < hitsUp.Length; i++) {
            RaycastHit2D hitUp = hitsUp[i];
            Tile itTile = hitUp.collider.GetComponent<Tile>();
	        itTile.Destruct(stateData);
        }

        RaycastHit2D[] hitsDown = _rayCaster.CastRayDownAll(down, 20.0f, _tLayerMask);

        for (int i = 0; i < hitsDown.Length; i++) {
            RaycastHit2D hitDown = hitsDown[i];
            Tile itTile = hitDown.collider.GetComponent<Tile>();
            itTile.Destruct(stateData);
        }
	}

    void TriggerDropUpwards () {
        // Reuses the up and down points from the last InitRay call without computing them again.
        RaycastHit2D[] hitsUp = _rayCaster.CastRayUpAll(up, 20.0f, _tLayerMask);

        for (int i = 0; i < hitsUp.Length; i++) {
            RaycastHit2D hitUp = hitsUp[i];
            Tile itTile = hitUp.collider.GetComponent<Tile>();
	        itTile.GoDropState();
        }

        RaycastHit2D[] hitsDown = _rayCaster.CastRayDownAll(down, 20.0f, _tLayerMask);

        for (int i = 0; i < hitsDown.Length; i++) {
            RaycastHit2D hitDown = hitsDown[i];
            Tile itTile = hitDown.collider.GetComponent<Tile>();
            itTile.GoDropState();
        }
	}

    void TriggerTileToSpecialH() {
        // One forward ray from the RayCaster's position picks the first tile hit.
        RaycastHit2D hit = _rayCaster.CastRayForward(_tLayerMask);
        Tile tile = hit.collider.GetComponent<Tile>();
        Debug.Log("convert");
        tile.ConvertToSpecialHorizon();
    }

    void TriggerTileToSpecialV()
    {
        RaycastHit2D hit = _rayCaster.CastRayForward(_tLayerMask);
        Tile tile = hit.collider.GetComponent<Tile>();
        tile.ConvertToSpecialVertical();
    }

    void TriggerTileToSpecialFive()
    {
        RaycastHit2D hit = _rayCaster.CastRayForward(_tLayerMask);
        Tile tile = hit.collider.GetComponent<Tile>();
        tile.ConvertToFive();
    }

    void TriggerTileToSpecialT()
    {
        RaycastHit2D hit = _rayCaster.CastRayForward(_tLayerMask);
        Tile tile = hit.collider.GetComponent<Tile>();
        tile.ConvertToT();
    }

    void InitRay() {
        // With the object at (1,2,0), up becomes (1,2.5,0) and down becomes (1,1.5,0).
        up = transform.position + new Vector3(0.0f, 0.5f);
        down = transform.position + new Vector3(0.0f, -0.5f);
    }
}
