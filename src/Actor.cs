/*
 * Base MonoBehaviour for on-screen characters that react to the tile board. Each frame, Update
 * counts a 12-second timer down and resets _randomState when it runs out. It then calls the
 * TouchActor and RandomAction hooks, which are empty here, like Play, Combo and the other virtual
 * methods. UpdateAnimation queues an item type and calls Play, so a subclass consumes
 * itemTypeSequence. WaitForMatch1 and WaitForMatch2 poll the board's busy flags every frame and
 * run a callback only after the board has settled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Actor : MonoBehaviour {
    /// <summary>
    /// Callback type for WaitForMatch1 and WaitForMatch2: the first handler runs once the board is
    /// idle, and the second runs on each polled frame while it is busy.
    /// </summary>
    protected delegate void waitHandler();
    
    public bool magic1 = false;
    public bool magic2 = false;
    /// <summary>
    /// This class never creates the queue; a subclass must assign it before UpdateAnimation runs,
    /// or the Enqueue there throws.
    /// </summary>
    protected Queue<ItemTypeEnum> itemTypeSequence;
    public Camera _playerCamera;
    public CameraShake cameraShake;
    /// <summary>
    /// Seconds left before Update resets _randomState; it starts at 0, so the first frame resets
    /// the state and starts the 12-second period.
    /// </summary>
    protected float time = 0;
    protected float randomTime;
    protected int _randomState = 0;
    protected Transform root;
    public Animator animator;

    void Update()
    {
        // Example: with time at 0.01 and a 0.02 s frame, time drops to -0.01, so _randomState
        // returns to 0 and the timer restarts at exactly 12 s, discarding the overshoot.
        time -= Time.deltaTime;
        if (time <= 0)
        {
            _randomState = 0;
            time = 12f;
        }

        TouchActor();
        RandomAction();
    }

    public virtual void PlayAnimation()
    {
 
    }

    public virtual void FreeTimeAction(int a)
    {
    }

    public virtual void RandomAction()
    {

    }

    public virtual void Play()
    {

        
    }

    public virtual void Combo(int combo)
    {

    }

    protected virtual void TouchActor()
    {
    }

    public virtual void UpdateAnimation(ItemTypeEnum propType)
    {
        // The item is queued before Play so the override can dequeue it.
        itemTypeSequence.Enqueue(propType);
        Play();
    }

    protected void WaitForMatch1(waitHandler wait, waitHandler wait2)
    {
        // After one frame, checks whether any board activity flag is set. While one is, wait2 is
        // called and the check repeats on the next frame, so wait2 may run many times. Once all
        // flags are clear, it waits one more second and hands over to WaitForMatch2 for a second
        // check.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
                                                       {
                                                           if (TileGameManager.Instance.destroying || TileGameManager.Instance.tileMerge.merging
                                                                || TileGameManager.Instance.isInTriggerSpecialCheckRoutine
                                                                || TileGameManager.Instance.isSliding || TileGameManager.Instance.isDroping
                                                                || TileGameManager.Instance.isInMergePostCheckRoutine
                                                                || TileGameManager.Instance.isTileMoveing)
                                                           {
                                                               if (wait2 != null)
                                                               {
                                                                   wait2();
                                                               }

                                                               WaitForMatch1(wait, wait2);
                                                           }
                                                           else
                                                           {
                                                               ScheduledTaskManager.main.WaitFor(1f).Then(() =>
                                                               {
                                                                   WaitForMatch2(wait, wait2);
                                                               });
                                                           }
                                                       });
    }

    protected void WaitForMatch2(waitHandler wait, waitHandler wait2)
    {
        // Second-phase check: keeps polling each frame and calls wait2 while the board is busy,
        // then calls wait once on the first idle frame. A null wait means nothing runs when the
        // board settles.
        ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
                                                          {
                                                              if (TileGameManager.Instance.destroying || TileGameManager.Instance.tileMerge.merging
                                                                || TileGameManager.Instance.isInTriggerSpecialCheckRoutine
                                                                || TileGameManager.Instance.isSliding || TileGameManager.Instance.isDroping
                                                                || TileGameManager.Instance.isInMergePostCheckRoutine
                                                                || TileGameManager.Instance.isTileMoveing)
                                                              {
                                                                  if (wait2 != null)
                                                                  {
                                                                      wait2();
                                                                  }

                                                                  WaitForMatch2(wait, wait2);
                                                              }
                                                              else if (wait != null)
                                                              {
                                                                  wait();
                                                                  wait = (wait) - (wait);
                                                                  wait2 = (wait2) - (wait2);
                                                              }
                                                          });
    }

    public void OnSpwnFinished()
    {
        root = transform.root;
        cameraShake = null;
        tk2dCamera[] cameras = root.GetComponentsInChildren<tk2dCamera>();
        // Takes the camera from the tk2dCamera named "tk2dCamera". If several match, the last one
        // found wins; if none match, _playerCamera keeps its old value.
        for (int i = 0; i < cameras.Length; i++)
        {
            if (cameras[i].name == "tk2dCamera")
            {
                _playerCamera = cameras[i].GetComponent<Camera>();
            }
        }
        // Ends up null when no CameraShake exists anywhere under the root.
        cameraShake = root.GetComponentInChildren<CameraShake>();
    }

    void OnDestroy()
    {
    }

}
