/*
 * Runs one map tutorial overlay as a single shared instance. Callers queue MapGuideStep entries
 * with SetStep, then call GoToNextStep, which takes the next step and places the cut-out mask, the
 * optional arrow and the text panel around that step's reference Transform. When the queue is
 * empty, or the ship panel is tapped or lightly dragged, Skip hands control back to GuideManager
 * and destroys the overlay.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;




public class GuideMapManager : MonoBehaviour
{
	/// <summary>
	/// Guards Skip so only its first call advances GuideManager and destroys the object, even if
	/// clicks and drags arrive together.
	/// </summary>
	private bool canClickSettingButton = true;

	public UITexture[] MaskGroup;
	public UISprite arrow;
	public UISprite textBackground;
	public TextMeshProController text;
	public Transform shipPanel;

	private Queue<MapGuideStep> _steps;

	private static GuideMapManager _instance;
	public static GuideMapManager Instance { get { return _instance; }}
	
	/// <summary>
	/// Drags longer than this many units are ignored; shorter ones count as taps.
	/// </summary>
	private float dragDistance { get { return 10; } }
	
	/// <summary>
	/// Returns the live overlay if one exists; otherwise loads the prefab and attaches it under
	/// parent. After Skip's DestroyImmediate, Unity's overloaded null check makes Instance compare
	/// equal to null, so the next call builds a fresh overlay.
	/// </summary>
	public static GameObject CreatGuide(Transform parent)
	{
		if (Instance != null)
		{
			return Instance.gameObject;
		}
		GameObject ret = Instantiate(Resources.Load<GameObject>("Component/MapGuidePanel")) as GameObject;
		ret.transform.parent = parent;
		ret.transform.localPosition = Vector3.zero;
		ret.transform.localScale = Vector3.one;
		return ret;
	}
	
	void Awake()
	{
		_instance = this;
		_steps = new Queue<MapGuideStep>();

		// Any tap on the ship panel ends the whole guide through EventButtonGroup and Skip.
		UIEventListener.Get(shipPanel.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(shipPanel.gameObject).onDrag += OnDragEvent;
	}
	
	private void OnClickEvent(GameObject go)
	{
		if (go == null)
		{
			return;
		}

		EventButtonGroup(go);
	}
	
	private void OnDragEvent(GameObject go, Vector2 v)
	{
		// A drag longer than 10 units is dropped, so small jitter during a tap still skips the
		// guide.
		if(Vector2.Distance(Vector2.zero,v) > dragDistance && go!=null)
		{
			return;
		}
		
		EventButtonGroup(go);
	}
	
	private void EventButtonGroup(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		
		if (go == shipPanel.gameObject)
		{
			Skip();
		}
	}
	
	public void SetStep(MapGuideStep _step)
	{
		if (_step != null)
		{
			_steps.Enqueue(_step);
		}
	}
	
	public void GoToNextStep()
	{
		// An empty queue ends the guide instead of leaving a stale overlay on screen.
		if (_steps == null || _steps.Count < 1)
		{
			Skip();
			return;
		}
		
		MapGuideStep currentStep = _steps.Dequeue();
		
		// All three elements are placed relative to the same reference Transform.
		SetMask(currentStep.reference, currentStep.maskSize);
		
		SetArrow(currentStep.hasArrow, currentStep.reference, currentStep.guideArrowSize, currentStep.guideArrowTranslocationPosition);
		
		SetGuidePanel(currentStep.key, currentStep.reference, currentStep.guidePanelTranslocationPosition, currentStep.guidePanelSize);
	}
	
	public void Skip()
	{
		if(!canClickSettingButton)
		{
			return;
		}
		
		canClickSettingButton = false;
		
		if(GuideManager.Instance() != null)
			GuideManager.Instance().GoToNextStep();
		
		DestroyImmediate(this.gameObject);
	}
	
	/// <summary>
	/// Sizes and places a frame of eight mask pieces around a hole of size centred on p. Pieces 0
	/// to 3 sit on the +y, -x, -y and +x sides, and pieces 4 to 7 fill the corners. MaskGroup must
	/// hold at least eight entries.
	/// </summary>
	private void SetMask(Transform p, Vector2 size)
	{
		Vector3 pos = p.position;
		
		MaskGroup[0].width = (int)size.x;
		MaskGroup[0].transform.position = pos;
		// Each side piece first takes p's world position, then moves in local units by half the
		// hole plus half its own height. Example: size.y 100 and height 50 give an offset of 50 +
		// 25 = 75. height / 2 is integer division.
		MaskGroup[0].transform.localPosition += new Vector3(0, size.y / 2 + MaskGroup[0].height / 2, 0);
		
		MaskGroup[1].height = (int)size.y;
		MaskGroup[1].transform.position = pos;
		MaskGroup[1].transform.localPosition -= new Vector3(size.x / 2 + MaskGroup[1].width / 2, 0, 0);
		
		MaskGroup[2].width = (int)size.x;
		MaskGroup[2].transform.position = pos;
		MaskGroup[2].transform.localPosition -= new Vector3(0, size.y / 2 + MaskGroup[2].height / 2, 0);
		
		MaskGroup[3].height = (int)size.y;
		MaskGroup[3].transform.position = pos;
		MaskGroup[3].transform.localPosition += new Vector3(size.x / 2 + MaskGroup[3].width / 2, 0, 0);
		
		// Each corner takes its x from a side piece and its y from the top or bottom piece, so the
		// side pieces must be placed first.
		MaskGroup[4].transform.localPosition = new Vector3(MaskGroup[1].transform.localPosition.x, MaskGroup[0].transform.localPosition.y, 0);
		MaskGroup[5].transform.localPosition = new Vector3(MaskGroup[3].transform.localPosition.x, MaskGroup[0].transform.localPosition.y, 0);
		MaskGroup[6].transform.localPosition = new Vector3(MaskGroup[1].transform.localPosition.x, MaskGroup[2].transform.localPosition.y, 0);
		MaskGroup[7].transform.localPosition = new Vector3(MaskGroup[3].transform.localPosition.x, MaskGroup[2].transform.localPosition.y, 0);
	}
	
	private void SetArrow(bool hasArrow, Transform p, Vector2? s, Vector3 t)
	{
		if (!hasArrow)
		{
			arrow.gameObject.SetActive (false);
		}
		else
		{
			arrow.gameObject.SetActive (true);
			arrow.transform.position = p.position;
			arrow.transform.localPosition += t;
			if (s != null)
			{
				arrow.width = (int)s.Value.x;
				arrow.height = (int)s.Value.y;
			}
			else
			{
				// Default arrow size, used when the step gives none.
				arrow.width = 100;
				arrow.height = 106;
			}
		}
	}
	
	private void SetGuidePanel(string key, Transform r, Vector3 pos, Vector2? s)
	{
		// Only an exact empty key hides the panel, which is the text's parent object.
		if (key == string.Empty)
		{
			text.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			text.transform.parent.gameObject.SetActive(true);
			text.transform.parent.transform.position = r.position;
			text.transform.parent.transform.localPosition += pos;
			
			text.text = Language.Get(key);
			
			// With no size given, the background keeps whatever size it had before.
			if (s != null)
			{
				textBackground.width = (int)s.Value.x;
				textBackground.height = (int)s.Value.y;
			}
		}
	}
}
	
public class MapGuideStep
{
	public string key = string.Empty;
	
	public Transform reference;
	
	public Vector2 maskSize;
	
	public Vector3 guidePanelTranslocationPosition;
	
	public System.Nullable<Vector2> guidePanelSize;
	
	public bool hasArrow;
	
	/// <summary>
	/// The constructor does not set this field, so steps built with it always use this default
	/// offset.
	/// </summary>
	public Vector3 guideArrowTranslocationPosition = new Vector3(50, -40, 0);
	
	public System.Nullable<Vector2> guideArrowSize;
	
	public MapGuideStep(){}
	public MapGuideStep(Transform _reference, Vector2 _maskSize, string _key, Vector3 _guidePanelPosition, Vector2? _guidePanelSize, bool _hasArrow, Vector2? _guideArrowSize) {
		this.reference = _reference;
		this.maskSize = _maskSize;
		this.key = _key;
		this.guidePanelTranslocationPosition = _guidePanelPosition;
		this.guidePanelSize = _guidePanelSize;
		this.hasArrow = _hasArrow;
		this.guideArrowSize = _guideArrowSize;
	}
}
