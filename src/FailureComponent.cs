/*
 * Shows one result line with a right or wrong mark and a reason text.
 */
using UnityEngine;

public class FailureComponent : GameBaseComponent {
    public UISprite _rightSprite;

    public UISprite _wrongSprite;

    public TextMeshProController _tipsLabel;

    private bool _isAchieve;

    /// <summary>
    /// Write-only: true shows _rightSprite and hides _wrongSprite, false does the reverse, and
    /// missing sprites are skipped.
    /// </summary>
    public bool IsAchieve {
        set {
            if (_rightSprite != null)
            {
                _rightSprite.enabled = value;
            }

            if (_wrongSprite != null)
            {
                _wrongSprite.enabled = !value;
            }
        }
    }

	protected override void Awake()
	{
		base.Awake();
	}

    public void SetReason(string _reason)
    {
        if (_tipsLabel != null)
        {
            _tipsLabel.text = _reason;
        }
    }
}
