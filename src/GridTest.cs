/*
 * Debug helper that, on release of key 1, 2 or 3, logs the world position of grid cells (0,0),
 * (4,4) and (-4,4) using the GFRectGrid on the same object.
 */
using UnityEngine;

public class GridTest : MonoBehaviour {
    
    GFRectGrid grid;

	void Awake () {
        grid = GetComponent<GFRectGrid>();
	}


	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            PrintGridCoordnate(0, 0);
        }

        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            PrintGridCoordnate(4, 4);
        }

        if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            PrintGridCoordnate(-4, 4);
        }
	}

    private void PrintGridCoordnate(int x, int y)
    {
        // The cell is given z = 0, and the world position is printed with two decimals.
        Vector3 cell = new Vector3(x, y, 0);
        Debug.Log(grid.GridToWorld(cell).ToString("F2"));
    }
}
