using UnityEngine;

/// <summary>
/// Text label of the UI. IsOpen shows or hides the text without deactivating the object, so it
/// is still found by GetComponentsInChildren. Refresh applies the font size of the current language.
/// </summary>
public class TextMeshProController : MonoBehaviour
{
    public int ENFontSize;
    public int ZHFontSize;

    private TextMeshProStub _textMeshPro;
    private bool _isOpen = true;
    private float _alpha = 1f;
    private int _fontSize;

    public TextMeshProStub textMeshPro
    {
        get
        {
            if (_textMeshPro == null)
            {
                _textMeshPro = new TextMeshProStub();
            }
            return _textMeshPro;
        }
    }

    public string text
    {
        get { return textMeshPro.text; }
        set { textMeshPro.text = value; }
    }

    public bool IsOpen
    {
        get { return _isOpen; }
        set { _isOpen = value; }
    }

    public float alpha
    {
        get { return _alpha; }
    }

    public int fontSize
    {
        get { return _fontSize; }
    }

    void Awake()
    {
        Refresh();
    }

    public void SetText(string value)
    {
        text = value;
        Refresh();
    }

    public void SetAlpha(float value)
    {
        _alpha = value;
    }

    public void Refresh()
    {
        _fontSize = Language.CurrentLanguage() == LanguageCode.ZH ? ZHFontSize : ENFontSize;
    }
}
