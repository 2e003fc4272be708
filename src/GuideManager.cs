/*
 * Drives a step-by-step tutorial. Each step is a child object of stepTransfrom and carries a
 * StepInformation. At most one step is active at a time. GoToNextStep finds the active step and
 * activates the next one, either after a tap or after the board settles
 * (WaitForMatchAndGoToNextStep). A step is passed over depending on what the player owns or on a
 * saved no-remind mark. Reaching the last step, or failing an item check, calls SkipGuid. SkipGuid
 * records the guide as done for the level, hides every step and restores the item buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideManager : MonoBehaviour {
	public Transform stepTransfrom;
	public int currentStep;
	public bool hasMask = true;
	public GameObject camera;
	public MenuPanel menuPanel;
	public List<ItemType> itemTypes;
	public MeshRenderer backgroundMeshRenderer;

	/// <summary>
	/// Tap cooldown. It starts at 1 second and counts down only while the current step accepts any
	/// tap. It resets to 0.7 seconds after each tap-driven advance.
	/// </summary>
	private float isAnyKeyPassTime = 1f;
	public bool isShow
	{
		get
		{
			// isShow is just the enabled state of the first MeshRenderer found under the guide
			// camera.
			return _meshRenderer.enabled;
		}
		set
		{
			_meshRenderer.enabled = value;
		}
	}
	private MeshRenderer _meshRenderer;
	private int _guideMask;
	private GameObject[] _masks;
	private StepInformation _currentStepInformation;
	public int guideMask
	{
		get
		{
			return _guideMask;
		}
	}

	private static GuideManager instance;
	public static GuideManager Instance() {return instance;}

	void Awake() {
		Init();
	}

	void Init() {
		instance = this;
		_meshRenderer = camera.GetComponentInChildren<MeshRenderer>();
		_guideMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.GuideMask);

		_masks = new GameObject[stepTransfrom.childCount];
		_currentStepInformation = null;

		foreach (Transform child in stepTransfrom) {
			// A child's name must be a four-character prefix followed by its 1-based step number.
			// For example, a child whose name ends in "3" after that prefix fills slot 2. The
			// numbers must run 1..childCount for every slot to be filled.
			_masks[int.Parse(child.name.Substring(4)) - 1] = child.gameObject;
		}
	}

	void Start() {
		ConditionConfig.Instance.hasColliderMask = true;
	}

	void Update() {
		if(_currentStepInformation != null)
		{
			if(_currentStepInformation.isAnyKeyPass)
			{
				isAnyKeyPassTime -= Time.deltaTime;
				// A release counts only after the cooldown has run out. The timer keeps going
				// below zero until that release arrives.
				if(Input.GetMouseButtonUp(0) && isAnyKeyPassTime <= 0f)
				{
					isAnyKeyPassTime = 0.7f;
					GoToNextStep();
				}
			}
		}
	}

	public void WaitForMatchAndGoToNextStep() {
		_currentStepInformation.showLocalArraw = false;
		_currentStepInformation.point.SetActive(false);
		backgroundMeshRenderer.enabled = false;
		menuPanel._guideGroup.gameObject.SetActive(false);
		// Waits 1 second before polling the board, or 2.5 seconds when the step delays its
		// background.
		float delayTime = 1;
		if(_currentStepInformation.delayShowBackground)
		{
			delayTime+=1.5f;
		}

		ScheduledTaskManager.main.WaitFor(delayTime).Then(()=> { _WaitForMatchAndGoToNextStep(); });
	}

	public void _WaitForMatchAndGoToNextStep() {
		// Re-checks every 0.1 seconds, scheduling itself again, until the board is idle: no move
		// lock, no sand spread, no sliding or dropping, tiles still and not in move state. Then it
		// advances.
		ScheduledTaskManager.main.WaitFor(0.1f).Then(() => {
			if (TileGameManager.Instance.moveLock == false && 
				TileGameManager.Instance.quickSandInfecting == false && 
				TileGameManager.Instance.CheckTilesSliding() == false &&
				TileGameManager.Instance.CheckIfTilesStill() == true &&
				TileGameManager.Instance.CheckTilsDropping() == false &&
				TileGameManager.Instance.inMoveState == false) 
			{
				GoToNextStep();
			}
			else
			{
				_WaitForMatchAndGoToNextStep();
			}

		});
	}

	public void GoToNextStep() {
		_currentStepInformation.point.SetActive(false);
		_currentStepInformation.OnExit(menuPanel);
		menuPanel.guideMask.gameObject.SetActive(false);
		backgroundMeshRenderer.enabled = false;

		for (int i = 0; i < _masks.Length; i++) {
			// The first active step returns early, so reaching the last index means the active
			// step is the last one, or that none is active. Either way the guide ends.
			if(i == _masks.Length - 1)
			{
				SkipGuid();
				return;
			}

			if (_masks[i].activeSelf) {
				_masks[i].SetActive(false);
				_masks[i + 1].SetActive(true);
				_currentStepInformation = _masks[i + 1].GetComponent<StepInformation>();

				// A step tied to an item ends the guide in two cases: the player lacks the item on
				// a non-buy step, or already owns it on a buy step.
				if(_currentStepInformation.itemType != ItemType.None)
				{
					if(!GameManager.Instance().ItemSystem.HasItem(_currentStepInformation.itemType) && !_currentStepInformation.isBuy)
					{
						SkipGuid();
						return;
					}

					if(_currentStepInformation.isBuy && GameManager.Instance().ItemSystem.HasItem(_currentStepInformation.itemType))
					{
						SkipGuid();
						return;
					}
				}

				// When the no-remind mark is saved, steps that show the guide mask are passed over
				// by advancing again.
				if(EasySaveManager.IsCommonInfoExist("CommonInfo","NoRemindMark"))
				{
					if(_currentStepInformation.showGuideMask)
					{
						GoToNextStep();
						return;
					}
				}

				if(!_currentStepInformation.showGuideMask && _currentStepInformation.showBackground)
				{
					backgroundMeshRenderer.enabled = true;
				}
				_currentStepInformation.Guide(menuPanel);
				// currentStep is 1-based: activating slot i+1 makes the step number i+2.
				currentStep = i + 2;
				SetCurrentLevelItemComponent();
				return;
			}
		}
	}

	/// <summary>
	/// step is 1-based. This path activates the step directly and does not apply the no-remind or
	/// background handling that GoToNextStep does.
	/// </summary>
	public void GoToStep(int step) {
		menuPanel._guideGroup.gameObject.SetActive(false);
		if(_masks != null && _masks.Length > 0)
		{
	        foreach(GameObject _nouseObj in _masks)
			{
				_nouseObj.SetActive( false );
			}
			_masks[step - 1].SetActive(true);
			_currentStepInformation = _masks[step - 1].GetComponent<StepInformation>();
			
			if(_currentStepInformation.itemType != ItemType.None)
			{
				if(!GameManager.Instance().ItemSystem.HasItem(_currentStepInformation.itemType) && !_currentStepInformation.isBuy)
				{
					SkipGuid();
					return;
				}

				if(_currentStepInformation.isBuy && GameManager.Instance().ItemSystem.HasItem(_currentStepInformation.itemType))
				{
					SkipGuid();
					return;
				}
			}

			if(_currentStepInformation != null)
			{
				_currentStepInformation.Guide(menuPanel);
				currentStep = step;
				SetCurrentLevelItemComponent();
			}
		}
	}

	void SetCurrentLevelItemComponent()
	{
		// Only the item buttons matching the current step's item type are clickable. Every other
		// button gets its collider off and its forbit overlay on.
		ItemType _currentType = _masks[currentStep - 1].GetComponent<StepInformation>().itemType;
		if(menuPanel != null)
		{
	        foreach(LevelItemComponent _nouseComponent in menuPanel._levelItemComponentList)
			{
				_nouseComponent.OpenCollider(false);
				_nouseComponent.forbit.enabled = true;

				if(_nouseComponent.itemType == _currentType)
				{
					_nouseComponent.OpenCollider(true);
					_nouseComponent.forbit.enabled = false;
				}
			}
		}
	}

	public void SkipGuid() {
		// The saved key is the loaded level's name followed by "Guide".
		PlayerPrefs.SetString(Application.loadedLevelName + "Guide", "1");
		foreach (GameObject go in _masks) {
			go.SetActive(false);
		}
        // Buttons whose type is listed in itemTypes stay blocked with forbit shown. Every other
        // type gets its collider on and its forbit hidden.
        foreach(LevelItemComponent _nouseComponent in menuPanel._levelItemComponentList)
		{
			if(itemTypes.Contains(_nouseComponent.itemType))
			{
				_nouseComponent.OpenCollider(false);
			}
			_nouseComponent.forbit.enabled = true;

			if(!itemTypes.Contains(_nouseComponent.itemType))
			{
				_nouseComponent.OpenCollider(true);
				_nouseComponent.forbit.enabled = false;
			}
		}
		menuPanel.guideMask.gameObject.SetActive(false);
		menuPanel._skipButton.gameObject.SetActive(false);
		menuPanel._guideGroup.gameObject.SetActive(false);
		menuPanel.guideArrow.gameObject.SetActive(false);
		// Reverses Start, which set hasColliderMask to true, and turns off the guide camera.
		ConditionConfig.Instance.hasColliderMask = false;
		camera.SetActive(false);
	}
}
