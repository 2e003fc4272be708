/*
 * Displays one leaderboard row, with rank, nickname and score from a LeaderboardData, plus an
 * optional player picture.
 */
using UnityEngine;

public class LeaderboardComponent : GameBaseComponent {
    public LeaderboardData info;

	public UILabel _rankLabel;

    public UILabel _nameLabel;

	public UILabel _scoreLabel;

    public UITexture playerPic;

    private Texture2D _playerPicture;

    public Texture2D PlayerPicture
    {
        // Write-only; a null picture keeps the current texture.
        set {
            if (value != null)
            {
                playerPic.mainTexture = value;
            }
        }
    }

	protected override void Awake()
	{
		base.Awake();
        // Gives info a default value before any UpdateComponent call.
        info = new LeaderboardData();
    }

    public void UpdateComponent(LeaderboardData _info)
    {
        // A null argument is still stored in info, but the labels keep their old text.
        info = _info;

        if (info == null) return;
        
		_rankLabel.text = info.rank.ToString();
		_nameLabel.text = info.nickname;
		
		_scoreLabel.text = info.score.ToString();
    }
}
