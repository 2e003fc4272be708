// Stand-in for the M2H localization package: NGUILocalizeUILabel (re-reads its UILabel's key on a language change).
using UnityEngine;

public class NGUILocalizeUILabel : MonoBehaviour
{
    /// <summary>The string's key; when empty, the label's first text is taken as the key.</summary>
    public string key;

    private void Start()
    {
        ChangeLanguage();
    }

    public void ChangeLanguage()
    {
        UILabel label = GetComponent<UILabel>();
        if (label == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(key))
        {
            key = label.text;
        }
        label.text = Language.Get(key);
    }
}
