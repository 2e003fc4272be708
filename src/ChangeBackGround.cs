using UnityEngine;
/// <summary>
/// Has no behaviour; it only marks an object with this component.
/// </summary>
public class ChangeBackGround : MonoBehaviour {
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update () {
    }
}
