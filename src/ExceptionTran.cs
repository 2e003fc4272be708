/*
 * Shows an exception message in a text label, revealing it after a short delay, and remembers the
 * object's starting local position.
 */
using UnityEngine;

public class ExceptionTran : MonoBehaviour {
	/// <summary>
	/// 显示异常提示框的名称
	/// </summary>
	public TextMeshProController _excLabel;

    //记录startPosition
    Vector3 _startPos = Vector3.zero;

	/// <summary>
	/// 初始的position
	/// </summary>
	public Vector3 getStartPos{
		
		get{
			return _startPos;
		}
	}

    #region override MonoBehaviour
    void Awake() {
		_excLabel.IsOpen = false;
        _startPos = transform.localPosition;
        // Awake needs a BoxCollider on this object, and the collider starts disabled.
        GetComponent<BoxCollider>().enabled = false;
    }

	#endregion

	/// <summary>
	/// 设置提示文本内容
	/// </summary>
	/// <param name="_str">要设置显示的string</param>
	public void setExceptionLabel(string _str) {
		if (_excLabel == null)
			return;
		_excLabel.text = _str;

		// The label stays hidden for 0.15 s, is then shown and refreshed, and is refreshed once
		// more 0.05 s later.
		_excLabel.IsOpen = false;

        ScheduledTaskManager.main.WaitFor(0.15f).Then(() =>
        {
			_excLabel.IsOpen = true;
            _excLabel.Refresh();
            ScheduledTaskManager.main.WaitFor(0.05f).Then(() =>
            {
                _excLabel.Refresh();
            });
        });
	}
	void OnEnable ()
	{
	}
}
