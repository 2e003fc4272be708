/*
 * Shakes a camera transform by rescheduling Shake through ScheduledTaskManager until a countdown
 * of shakes runs out. Each step that clears the cooldown offsets the position on all three axes
 * and the z rotation by a random amount that shrinks each time, while the gap between steps grows.
 * The last step uses a zero offset. Afterwards the counters reset to fixed defaults for the next
 * call.
 */
using UnityEngine;
public class CameraShake : MonoBehaviour
{
    float _amplitude;
    public Transform cameraTransform;

    float _shakeCD = 0.009f;
    float _shakeTime;
    int _shakeCount = 10;

    Vector3 _currentPosition;
    Vector3 angles;
    void Start()
    {
        if (cameraTransform == null)
        {
            cameraTransform = transform;
        }

        angles = cameraTransform.localEulerAngles;

        _currentPosition = cameraTransform.position;
        // Step by which the cooldown grows: each shake adds it to _shakeCD and then multiplies it
        // by 1.36, so 0.009 becomes 0.009005 and cd becomes 0.0000068.
        cd = 0.000005f;
    }

    float cd;

    public int shakeCount
    {
        set
        {
            _shakeCount = value;
        }
    }
    public float amplitude
    {
        set
        {
            _amplitude = value;
        }
    }

    public void Shake()
    {
        ScheduledTaskManager.main.WaitForFrame(0).Then(delegate {
            if (_shakeTime + _shakeCD < Time.time && _shakeCount > 0)
            {
                _shakeCount--;
                _shakeCD = _shakeCD + cd;
                cd = cd * 1.36f;
                _amplitude = _amplitude - 0.0007f;
                float shakeNum = Random.Range(-_amplitude, _amplitude);
                if (_shakeCount == 0)
                {
                    shakeNum = 0.0f;
                }
                _shakeTime = Time.time;
                cameraTransform.position = _currentPosition + Vector3.one * shakeNum;
                cameraTransform.localEulerAngles = angles + new Vector3(0, 0, shakeNum * 10);
            }

            if (_shakeCount <= 0)
            {
                _shakeCount = 30;
                _shakeCD = 0.009f;
                _amplitude = 0.035f;
                cd = 0.000005f;
            }
            else
            {
                Shake();
            }
        });
    }
}
