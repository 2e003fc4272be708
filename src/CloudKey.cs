using UnityEngine;

/// <summary>
/// One key slot above a locked area cloud; ShowKey switches between the collected key and the empty slot.
/// </summary>
public class CloudKey : MonoBehaviour
{
    public tk2dSprite _keySprite;
    public tk2dSprite _emptySprite;

    private bool _showKey;

    /// <summary>
    /// A slot starts empty until CloudLock shows the collected keys.
    /// </summary>
    void Awake()
    {
        ShowKey = false;
    }

    public bool ShowKey
    {
        set
        {
            _showKey = value;
            if (_keySprite != null)
            {
                _keySprite.gameObject.SetActive(value);
            }
            if (_emptySprite != null)
            {
                _emptySprite.gameObject.SetActive(!value);
            }
        }
        get
        {
            return _showKey;
        }
    }
}
