using UnityEngine;
using System.Collections;
using System.IO;


/// <summary>
/// 加载和存储图片在本地的测试
/// </summary>
public class SavePhotoTest : MonoBehaviour {

    public tk2dSpriteFromTexture _tkFromTexture;
    private Texture2D _2d;

    public void DownloadPicture()
    {
        string picurl = "http://pic.wenwen.soso.com/p/20090206/20090206140148-1798656167.jpg";
        StartCoroutine(downloadPictureFromWWW(picurl));
    }

    IEnumerator downloadPictureFromWWW(string picURL)
    {
        //从指定URL下载图片
        WWW wwwTexture = new WWW(picURL);
        yield return wwwTexture;

        // On a failed download the coroutine logs and stops, so the sprite and the saved file keep
        // their previous content.
        if (wwwTexture.error != null)
        {
            Debug.LogError("GET Texture Error :" + wwwTexture.error);
            yield break;
        }

        _tkFromTexture.texture = wwwTexture.texture;
    _tkFromTexture.UpdateMe();

    //接下来是保存在硬盘的步骤
        byte[] pngData = wwwTexture.texture.EncodeToPNG();//将图片转为PNG格式，然后转为byte格式（encode）
        if (Application.platform == RuntimePlatform.Android)
        {
            //Android下保存图片资源到本地再读取
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/myPicoh.png", pngData);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            //Window下保存图片资源到Resources文件夹，再使用相对路径读取
            System.IO.File.WriteAllBytes(Application.dataPath + "/Resources/myPicoh.png", pngData);
        }
    }

    public void LoadPicture(string picURL)
    {
        LoadTexture(picURL);
    }

    void LoadTexture(string picURL)
    {
        if (Application.platform == RuntimePlatform.Android)                      //Android下读取本地png图片
        {
            StartCoroutine(LoadPictureFromWWW(picURL));
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)       //Windows编辑器下读取本地png图片
        {
            //第二个参数为资源类型，可以直接写为Texture2D类型（两种）
            _2d = Resources.Load("myPicoh", typeof(Texture2D)) as Texture2D;                         //Resources.Load() API
            _tkFromTexture.texture = _2d;
            _tkFromTexture.UpdateMe();
        }
    }

    IEnumerator LoadPictureFromWWW(string picURL)                              //使用WWW类从本地（前缀为file://) 或者  server （前缀为http://）读取图
    {
        WWW wwwTexture = new WWW(picURL);
        yield return wwwTexture;

        if (wwwTexture.error != null)
        {
            Debug.LogError("GET Texture Error :" + wwwTexture.error);

            yield break;
        }

        _2d = wwwTexture.texture;
        _tkFromTexture.texture = _2d;
        _tkFromTexture.UpdateMe();
    }
}
