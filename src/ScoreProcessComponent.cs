/*
 * Drives a score progress bar whose three star thresholds sit along a Bezier path. SetStarPos
 * stores the thresholds, writes their labels and places the star buttons along the path, each at
 * its share of the three-star score. UpdateScoreProcess tweens from the last shown score to a new
 * one. Each tween step updates the fill, the cached score and the star tier, and each new tier
 * lights star sprites and spawns an effect. Awake must build the path before SetStarPos runs, and
 * SetStarPos must run before scores are tweened, because the fill divides by the three-star score.
 */
using UnityEngine;

public class ScoreProcessComponent : GameBaseComponent
{
	public UISprite _scoreFilled;
	public Transform _starGroupTran;
	public Transform _oneStarButton;
	public Transform _twoStarButton;
	public Transform _threeStarButton;
	public TextMeshProController _oneStarLabel;
	public TextMeshProController _twoStarLabel;
	public TextMeshProController _threeStarLabel;
	public UISprite _oneStar;
	public UISprite _twoStar;
	public UISprite _threeStar;
	public LeanTweenPath tweenPath;
	
	int		_oneStarScore;
	int		_twoStarScore;
	int		_threeStarScore;
	/// <summary>
	/// _achieveStar is the tier the score has reached, and _currentStar is the tier last shown, so
	/// AchieveStar fires only when the tier changes.
	/// </summary>
	int		_achieveStar;
	int		_currentStar;
	int		_currentScore;
	LTBezierPath _path;
	/// <summary>
	/// Score units per second for the fill tween, so a jump of 5000 points takes 0.5 s.
	/// </summary>
	float _moveSpeed = 10000.0f;
	
	protected override void Awake()
	{
		base.Awake();
		// The path comes from the points of the LeanTweenPath, and SetStarPosByPath samples it.
		_path = new LTBezierPath(tweenPath.vec3);
		_scoreFilled.fillAmount = 0.0f;
		_achieveStar = 0;
		_currentStar = 0;
	}
	
	protected override void Start()
	{
		base.Start();
		_oneStarLabel.IsOpen = false;
		_twoStarLabel.IsOpen = false;
		_threeStarLabel.IsOpen = false;
		_oneStar.enabled = false;
		_twoStar.enabled = false;
		_threeStar.enabled = false;
		UIEventListener.Get(_oneStarButton.gameObject).onClick += OneStarHandle;
		UIEventListener.Get(_twoStarButton.gameObject).onClick += TwoStarHandle;
		UIEventListener.Get(_threeStarButton.gameObject).onClick += ThreeStarHandle;
	}
	
	void SetStarPosByPath(Transform tran, float _per)
	{
		// Places the transform at fraction _per along the path, then zeroes z so the button stays
		// on the UI plane.
		tran.localPosition = _path.point(_per);
		tran.localPosition = new Vector3(tran.localPosition.x, tran.localPosition.y, 0);
	}
	
	public void SetStarPos(int oneStar, int twoStar, int threeStar)
	{
		if(_scoreFilled == null)
		{
			return;
		}
		_oneStarScore = oneStar;
		_oneStarLabel.text = oneStar.ToString();
		_twoStarScore = twoStar;
		_twoStarLabel.text = twoStar.ToString();
		_threeStarScore = threeStar;
		_threeStarLabel.text = threeStar.ToString();
		
		SetStarPosByPath(_threeStarButton, 1.0f);
		// Each button sits at its threshold divided by the three-star threshold; for example,
		// 1000, 2000 and 4000 give 0.25, 0.5 and 1.0 along the path.
		SetStarPosByPath(_twoStarButton, (float)twoStar/(float)threeStar);
		SetStarPosByPath(_oneStarButton, (float)oneStar/(float)threeStar);
		
		// The same shift is applied to all three buttons. It moves the three-star button to local
		// (53.3, 16), because x − (x − 53.3) = 53.3, and it keeps their spacing.
		float _posOffsty = _threeStarButton.transform.localPosition.y;
		_posOffsty -= 16;
		float _posOffstx = _threeStarButton.transform.localPosition.x;
		_posOffstx -= 53.3f;
		_threeStarButton.transform.localPosition = new Vector3(_threeStarButton.transform.localPosition.x - _posOffstx, _threeStarButton.transform.localPosition.y - _posOffsty, 0);
		_twoStarButton.transform.localPosition = new Vector3(_twoStarButton.transform.localPosition.x - _posOffstx, _twoStarButton.transform.localPosition.y - _posOffsty, 0);
		_oneStarButton.transform.localPosition = new Vector3(_oneStarButton.transform.localPosition.x - _posOffstx, _oneStarButton.transform.localPosition.y - _posOffsty, 0);
	}
	
	public void UpdateScoreProcess(int score)
	{
		// Duration grows with the distance to cover; going from 1000 to 3000 takes 2000 / 10000 =
		// 0.2 s.
		float time = Mathf.Abs((score - _currentScore) / _moveSpeed);
		// Cancelling the running tween stops two tweens writing the fill at once. The new tween
		// starts from _currentScore, the last value the old one wrote.
		LeanTween.cancel(_scoreFilled.gameObject);
		LeanTween.value (_scoreFilled.gameObject, UpdateScore, 
			_currentScore, score, time); 
	}
	
	void UpdateScore(float score)
	{
		// Fill is the fraction of the three-star score; for example, 2000 / 4000 gives 0.5.
		float fillAmount = score / _threeStarScore;
		_scoreFilled.fillAmount = fillAmount;
		// The tweened float is truncated, so _currentScore and the star checks always work on
		// whole scores.
		int currentScore = (int)score;
		_currentScore = currentScore;
		UpdateStarCount(currentScore);
	}
	
	void UpdateStarCount(int _score)
	{
		// Once three stars are reached, no further tier checks run. Scores below the one-star
		// threshold leave the tier unchanged.
		if(_achieveStar < 3)
		{
			if(_score >= _threeStarScore )
			{
				_achieveStar = 3;
				if(_currentStar != _achieveStar)
				{
					_currentStar = _achieveStar;
					AchieveStar((StarStageEnum)_achieveStar);
				}
			}
			else if(_score >= _twoStarScore)
			{
				_achieveStar = 2;
				if(_currentStar != _achieveStar)
				{
					_currentStar = _achieveStar;
					AchieveStar((StarStageEnum)_achieveStar);
				}
			}
			else if(_score >= _oneStarScore)
			{			
				_achieveStar = 1;
				if(_currentStar != _achieveStar)
				{
					_currentStar = _achieveStar;
					AchieveStar((StarStageEnum)_achieveStar);
				}
			}
		}
	}

	private void AchieveStar(StarStageEnum _enum)
	{
		// Enables the star sprites up to the reached tier, plays the star sound and spawns a
		// flicker effect on that tier's button.
		if(_enum == StarStageEnum.OneStar)
		{
			_oneStar.enabled = true;
			_twoStar.enabled = false;
			_threeStar.enabled = false;
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("GetStar"));
			GameObject goEffect = EffectLibrary.GetInstance().ShowFlickerEffect(_oneStarButton.position);
			// The effect is parented to the button, then its local transform is reset so it sits
			// centred at unit scale.
			goEffect.transform.parent = _oneStarButton;
			goEffect.transform.localPosition = Vector3.zero;
			goEffect.transform.localScale = Vector3.one;
			goEffect.transform.localEulerAngles = Vector3.zero;
		}
		else if(_enum == StarStageEnum.TwoStar)
		{
			_oneStar.enabled = true;
			_twoStar.enabled = true;
			_threeStar.enabled = false;
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("GetStar"));
			GameObject goEffect = EffectLibrary.GetInstance().ShowFlickerEffect(_twoStarButton.position);
			goEffect.transform.parent = _twoStarButton;
			goEffect.transform.localPosition = Vector3.zero;
			goEffect.transform.localScale = Vector3.one;
			goEffect.transform.localEulerAngles = Vector3.zero;
		}
		else if(_enum == StarStageEnum.ThreeStar)
		{
			_oneStar.enabled = true;
			_twoStar.enabled = true;
			_threeStar.enabled = true;
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("GetStar"));
			GameObject goEffect = EffectLibrary.GetInstance().ShowFlickerEffect(_threeStarButton.position);
			goEffect.transform.parent = _threeStarButton;
			goEffect.transform.localPosition = Vector3.zero;
			goEffect.transform.localScale = Vector3.one;
			goEffect.transform.localEulerAngles = Vector3.zero;
		}
	}
	
	private void OneStarHandle(GameObject go)
	{
		// A click is ignored while that label is still animating.
		if(IsCurving(_oneStarLabel.gameObject))
		{
			return;
		}
		_oneStarLabel.IsOpen = true;
		CurveInfo _curveInfo = default(CurveInfo);
		_curveInfo = new CurveInfo();
		_curveInfo.tranObj = _oneStarLabel.transform;
		// The label reveal lasts 0.1 s.
		_curveInfo.timeObj = 0.1f;
		PlayStarScore(_curveInfo);
	}
	
	private void TwoStarHandle(GameObject go)
	{
		if(IsCurving(_twoStarLabel.gameObject))
		{
			return;
		}
		_twoStarLabel.IsOpen = true;
		CurveInfo _curveInfo = default(CurveInfo);
		_curveInfo = new CurveInfo();
		_curveInfo.tranObj = _twoStarLabel.transform;
		_curveInfo.timeObj = 0.1f;
		PlayStarScore(_curveInfo);
	}
	
	private void ThreeStarHandle(GameObject go)
	{
		if(IsCurving(_threeStarLabel.gameObject))
		{
			return;
		}
		// Unlike the other two handlers, this one also plays the star sound on click.
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("GetStar"));
		_threeStarLabel.IsOpen = true;
		CurveInfo _curveInfo = default(CurveInfo);
		_curveInfo = new CurveInfo();
		_curveInfo.tranObj = _threeStarLabel.transform;
		_curveInfo.timeObj = 0.1f;
		PlayStarScore(_curveInfo);
	}
}
