using UnityEngine;

/// <summary>
/// Level button on the map: shows the level number, the stars won, a lock while the level is
/// locked and a battle mark on battle levels. playerInfo is the progress it was set up with.
/// </summary>
public class LevelChoose : MonoBehaviour
{
    public tk2dTextMesh _levelLabel;
    public tk2dSprite _lockSprite;
    public tk2dSprite _battleSprite;
    public tk2dSprite _star1;
    public tk2dSprite _star2;
    public tk2dSprite _star3;

    public PlayerLevelData playerInfo;

    private bool _showLock;
    public bool showLock
    {
        set
        {
            _showLock = value;
            if (_lockSprite != null)
            {
                _lockSprite.gameObject.SetActive(value);
            }
        }
        get
        {
            return _showLock;
        }
    }

    /// <summary>
    /// Buttons start as normal levels; SetIsBattle marks battle levels.
    /// </summary>
    void Awake()
    {
        SetIsBattle(false);
    }

    /// <summary>
    /// Taps go to the root of the map (BackGroundControl.ChooseLevelHandle), as CloudLock's do.
    /// </summary>
    void Start()
    {
        GetComponent<tk2dUIItem>().sendMessageTarget = transform.root.gameObject;
    }

    /// <summary>
    /// The label shows the id as a number, e.g. "007" as 7.
    /// </summary>
    public void SetLevel(PlayerLevelData data)
    {
        playerInfo = data;
        if (_levelLabel != null)
        {
            _levelLabel.text = int.Parse(data.id).ToString();
        }
        showLock = data.locked;
        StarEnable(true);
    }

    public void SetIsBattle(bool isBattle)
    {
        if (_battleSprite != null)
        {
            _battleSprite.gameObject.SetActive(isBattle);
        }
    }

    /// <summary>
    /// Shows as many stars as the level has won, or hides them all.
    /// </summary>
    public void StarEnable(bool isShow)
    {
        int star = playerInfo == null ? 0 : playerInfo.star;
        tk2dSprite[] stars = { _star1, _star2, _star3 };
        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i] != null)
            {
                stars[i].gameObject.SetActive(isShow && i < star);
            }
        }
    }
}
