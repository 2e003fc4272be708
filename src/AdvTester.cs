/*
 * Finds the camera tagged UICamera on Awake, passes it to EasyTouch ten frames after Start, and
 * sets a flag once the game manager raises its start event.
 */
using UnityEngine;

public class AdvTester : MonoBehaviour
{
    private float touchTime;
    private bool readyToLogIntoAdTestScene;
    private Camera cam;
    private bool gameStarted;

    public AdvTester()
    {
    }

    private void Awake()
    {
        this.gameStarted = false;
        // Done in Awake so the camera is set before Start schedules the call that uses it.
        this.cam = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
    }

    void Start()
    {
        this.touchTime = 0;
        this.readyToLogIntoAdTestScene = false;
        GameManager.Instance().OnGameStartEvent += this.OnGameStart;
        ScheduledTaskManager.main.WaitForFrame(10)
        .Then(() =>
        {
            EasyTouch.SetCamera(this.cam, false);
        });
    }

    private void OnGameStart()
    {
        // Unsubscribes at the first event, so later start events leave this component alone.
        GameManager.Instance().OnGameStartEvent -= this.OnGameStart;
        this.gameStarted = true;
    }

    void OnGUI()
    {
    }
}
