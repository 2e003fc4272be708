using UnityEngine;

/// <summary>
/// Empty component; it adds no behavior of its own.
/// </summary>
public class PetCollider : MonoBehaviour {

	
    
    public PetCollider()
    {
       
    }

    
    // Use this for initialization
    void Start ()
    {
	
    }
	
	
    
    // Update is called once per frame
    void Update () {
	        
    }
}
