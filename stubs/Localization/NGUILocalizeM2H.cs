// Stand-in for the M2H localization package: NGUILocalizeM2H (puts Language.Get(key) into the UILabel beside it).
using UnityEngine;

public class NGUILocalizeM2H : MonoBehaviour
{
    /// <summary>The string's key; when empty, the label's first text is taken as the key.</summary>
    public string key;

    private void Start()
    {
        Localize();
    }

    public void Localize()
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
