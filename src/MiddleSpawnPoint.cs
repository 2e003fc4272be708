/// <summary>
/// 此脚本放置中间物体，如石头
/// </summary>
public class MiddleSpawnPoint : UnityEngine.MonoBehaviour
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
