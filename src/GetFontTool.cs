/*
 * Lazily created singleton holding font assets, text colors, a pooled score prefab and a cached
 * camera transform. The constructor builds English and Chinese FontMaterial objects and loads the
 * blue NGUI font prefabs. InitObjectPool must run before the tk2d fonts, the color fields and the
 * score prefab are used, and it also registers the score prefab with the object pool.
 * SwitchLanguage picks the active FontMaterial, and Clear drops the singleton.
 */
using UnityEngine;

internal class GetFontTool
{
    private static GetFontTool instance;
    public tk2dFontData abandonation;
    public tk2dFontData fZCY;
    public GameObject score;
    public FontMaterial EN;
    public FontMaterial ZH;
    public FontMaterial currentLanguage;

    public GameObject nGUIBlueEnFont;
    public GameObject nGUIBlueZhFont;
    /// <summary>
    /// 字体显示颜色
    /// </summary>
    public Color red;
    public Color yellow;
    public Color blue;
    public Color orange;
    public Color green;
    public Color purple;
    public Color white;
    public Color iceBlue;

    #region
    /// <summary>
    /// 地形宝物数值颜色配置
    /// </summary>
    public Color stoneColor;
    public Color cageColor;
    public Color panColor;
    public Color lightingColor;
    public Color meteorColor;
    public Color slingshotColor;
    #endregion
    private Transform camera;

    private GetFontTool()
    {
        EN = new FontMaterial(LanguageCode.EN);
        ZH = new FontMaterial(LanguageCode.ZH);
        // Concatenating the enum gives its member name, so the path reads UIFont/ENBlueFont.
        nGUIBlueEnFont = Resources.Load("UIFont/EN" + FontColorEnum.Blue + "Font") as GameObject;
        nGUIBlueZhFont = Resources.Load("UIFont/ZH" + FontColorEnum.Blue + "Font") as GameObject;
        // Stays in place until SwitchLanguage assigns EN or ZH.
        currentLanguage = new FontMaterial();
    }

    public void Clear()
    {
        abandonation = null;
        score = null;
        // Nulling the static instance makes the next GetInstance build a fresh object, while
        // references already held keep the old one.
        instance = null;
    }

    public void InitObjectPool()
    {
        GameObject go_Abandonation = Resources.Load("Font/Abandonation/Abandonationdata") as GameObject;
        abandonation = go_Abandonation.GetComponent<tk2dFontData>();

        go_Abandonation = Resources.Load("Font/FZCYdata") as GameObject;
        fZCY = go_Abandonation.GetComponent<tk2dFontData>();

        // These colors have alpha 0, whereas slingshotColor below uses the three-argument
        // constructor, which sets alpha to 1.
        red = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        yellow = new Color(1.0f, 1.00f, 0.0f, 0.0f);
        blue = new Color(0.0f, 0.5f, 1.0f, 0.0f);
        orange = new Color(1.0f, 0.5f, 0.0f, 0.0f);
        green = new Color(0.0f, 0.8f, 0.0f, 0.0f);
        purple = new Color(1.0f, 0.00f, 1.0f, 0.0f);
        white = new Color(1.0f, 1.00f, 1.0f, 0.0f);
        iceBlue = new Color(0.0f, 0.75f, 1.0f, 0.0f);

        stoneColor = new Color(0.92f, 0.69f, 0.44f, 0f);
        cageColor = new Color(0.3f, 0.3f, 0.3f, 0f);
        panColor = new Color(0.58f, 0.51f, 0.58f, 0f);
        lightingColor = new Color(0.47f,0.31f,0.6f,0f);
        meteorColor = new Color(0.62f,0.4f,0.87f,0f);
        slingshotColor = new Color(0.81f, 0.33f, 0.09f);

        score = Resources.Load("Font/Score") as GameObject;
        // Registers the score prefab with ObjectPoolManager using a count of 20.
        ObjectPoolManager.New(score, 20);
    }


    public static GetFontTool GetInstance()
    {
        if (instance == null)
        {
            instance = new GetFontTool();
        }

        return instance;
    }

    public void SwitchLanguage()
    {
        // Languages other than EN and ZH leave currentLanguage unchanged.
        if (Language.CurrentLanguage() == LanguageCode.EN)
        {
            currentLanguage = EN;
        }else if (Language.CurrentLanguage() == LanguageCode.ZH)
        {
            currentLanguage = ZH;
        }
    }

    public Transform GetTransform()
    {
        if(camera==null)
        {
            // Found by tag once and then cached. If no object is tagged MainCamera, the lookup
            // returns null and reading transform throws.
            camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
        }

        return camera;
    }

}
