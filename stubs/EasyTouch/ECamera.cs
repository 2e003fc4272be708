// Stand-in for EasyTouch: ECamera (a camera touches are seen through).
using UnityEngine;

public class ECamera
{
    public Camera camera;
    public bool guiCamera;

    public ECamera(Camera camera, bool guiCamera)
    {
        this.camera = camera;
        this.guiCamera = guiCamera;
    }
}
