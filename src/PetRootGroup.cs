/// <summary>
/// Marker component; its empty Start and Update do nothing.
/// </summary>
public class PetRootGroup : UnityEngine.MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
    }
}
