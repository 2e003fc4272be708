using UnityEngine;

/// <summary>
/// The two Bezier paths the map levels lie on: levels before 97 on the first, from 97 on the
/// second, each placed by its path percent. Moves the player marker and the map cameras along them.
/// </summary>
public class PhotoPath : MonoBehaviour
{
    public static PhotoPath _instance;

    public LeanTweenPath path01;
    public LeanTweenPath path02;
    /// <summary>
    /// Seconds every move along a path takes.
    /// </summary>
    public float moveTime = 1f;

    private LTBezierPath _path01;
    private LTBezierPath _path02;
    private BackGroundControl _backGroundControl;

    void Awake()
    {
        _instance = this;
    }

    public void GetBackGroundControl(BackGroundControl control)
    {
        _backGroundControl = control;
    }

    public LTBezierPath GetPath01()
    {
        if (_path01 == null)
        {
            _path01 = new LTBezierPath(path01 == null ? new Vector3[0] : path01.vec3);
        }
        return _path01;
    }

    public LTBezierPath GetPath02()
    {
        if (_path02 == null)
        {
            _path02 = new LTBezierPath(path02 == null ? new Vector3[0] : path02.vec3);
        }
        return _path02;
    }

    private LTBezierPath GetPathByID(string id)
    {
        return int.Parse(id) < 97 ? GetPath01() : GetPath02();
    }

    /// <summary>
    /// Puts the object on the level's path at the percent; its depth stays.
    /// </summary>
    public void SetTransformPos(Transform target, float percent, string id)
    {
        Vector3 point = GetPathByID(id).point(percent);
        target.position = new Vector3(point.x, point.y, target.position.z);
    }

    /// <summary>
    /// Centres the object across the map at the height of the path point, as for area clouds.
    /// </summary>
    public void SetMiddlePos(string id, Transform target, float percent)
    {
        Vector3 point = GetPathByID(id).point(percent);
        target.position = new Vector3(0f, point.y, target.position.z);
    }

    /// <summary>
    /// Walks the player marker along a path between two percents; returns the time it takes.
    /// </summary>
    public float PlayerMove(Transform player, float fromPercent, float toPercent, bool isSecondPath)
    {
        LTBezierPath path = isSecondPath ? GetPath02() : GetPath01();
        LeanTween.value(player.gameObject, (float value) =>
        {
            Vector3 point = path.point(value);
            player.position = new Vector3(point.x, point.y, player.position.z);
        }, fromPercent, toPercent, moveTime);
        return moveTime;
    }

    /// <summary>
    /// Moves the camera height along with the player between two path percents.
    /// </summary>
    public void CameraMove(Transform camera, Transform cloudCamera, float fromPercent, float toPercent, bool isSecondPath)
    {
        LTBezierPath path = isSecondPath ? GetPath02() : GetPath01();
        LeanTween.value(camera.gameObject, (float value) =>
        {
            SetCameraHeight(camera, cloudCamera, path.point(value).y);
        }, fromPercent, toPercent, moveTime);
    }

    /// <summary>
    /// Moves the camera height from one point to another; returns the time it takes.
    /// </summary>
    public float CameraMovefromAnyPos(Transform camera, Transform cloudCamera, Vector3 from, Vector3 to)
    {
        LeanTween.value(camera.gameObject, (float value) =>
        {
            SetCameraHeight(camera, cloudCamera, value);
        }, from.y, to.y, moveTime);
        return moveTime;
    }

    /// <summary>
    /// The cloud camera follows at the map's cloud delay, and the background is filled in as the camera moves.
    /// </summary>
    private void SetCameraHeight(Transform camera, Transform cloudCamera, float y)
    {
        camera.localPosition = new Vector3(camera.localPosition.x, y, camera.localPosition.z);
        float delay = _backGroundControl == null ? 1f : _backGroundControl._cloudDelay;
        cloudCamera.localPosition = new Vector3(cloudCamera.localPosition.x, y * delay, cloudCamera.localPosition.z);
        if (_backGroundControl != null)
        {
            _backGroundControl.CreateBGTexture();
        }
    }
}
