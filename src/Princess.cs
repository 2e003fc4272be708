/*
 * Drives the princess character. Awake caches the animator and state machine and seeds the idle
 * timers. Start picks which collider name counts as a click, and Init links the princess and witch
 * state machines in battle levels. Clicks (TouchActor), the idle countdown (RandomAction), combos
 * and queued items (Play) all lead to private methods. Each of those builds a one-state
 * PrincessStateCollection2 marked Interrupt and passes it to
 * _petStateMachine.StartSequenceCollection. WaitForWitchMagic1 and WaitForWitchMagic2 poll the
 * witch's state one frame at a time and then play the matching hit or report damage to the UI.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Princess : Actor 
{  
    /// <summary>
    /// Set in Awake from the same GameObject; GetComponent gives null when no PrincessStateMachine
    /// is attached, and almost every method below goes through this field.
    /// </summary>
    public PrincessStateMachine _petStateMachine;
    /// <summary>
    /// Assigned only by Init in battle levels; the WaitForWitchMagic methods read it, so they need
    /// a battle level and a successful Init first.
    /// </summary>
    public WitchStateMachine _witchStateMachine;

    /// <summary>
    /// Name of the object a click ray must hit in TouchActor; chosen in Start from the level type.
    /// </summary>
    private string choose;
    
    public Princess()
    {
    }

    void Awake()
    {     
        animator = GetComponent<Animator>();

        // Set to 5 here and set back to 5 on each accepted click in TouchActor.
        time = 5f;
        // The int overload of Random.Range excludes its upper bound, so the first idle countdown
        // is 5 to 12 whole seconds.
        randomTime = Random.Range(5, 13);
        
        // Install second animation layer;
        if (animator.layerCount >= 2)
          animator.SetLayerWeight(1, 1);
        
        _petStateMachine = GetComponent<PrincessStateMachine>();
        // Click counter for TouchActor; starting at 0 makes the first accepted click run action 1.
        _randomState = 0;
        // Item types waiting to be turned into magic states; Play drains it in first-in, first-out
        // order.
        itemTypeSequence = new Queue<ItemTypeEnum>();
    }

	// Use this for initialization
	void Start () 
    {
        
        // Start reads the level type from ConditionConfig, while Init and FreeTimeAction read it
        // from TileGameManager's levelInfoData.
        if (ConditionConfig.Instance.levelType == LevelEnum.Battle)
        {
            // Battle levels accept clicks on the object named PetCollider; all other level types
            // accept MiddleCollider.
            choose = "PetCollider";
        } else
        {
            choose = "MiddleCollider";
        }


        // GameObject.Find returns null when no object has this name, so the depth change is
        // skipped in scenes without that camera.
        GameObject scoreCam = GameObject.Find("tk2dScoreCam");
        if (scoreCam != null)
        {
            // A depth of 1.5 makes this camera render after cameras with a lower depth, so its
            // output is drawn over theirs.
            scoreCam.GetComponent<Camera>().depth = 1.5f;
        }
	}
    
    
    /// <summary>
    /// Must run after Awake, because it writes through _petStateMachine. In battle levels it looks
    /// for a WitchStateMachine under root and, if found, cross-links the two machines: the princess
    /// machine gets the witch, and the witch machine gets this princess. If no witch machine is
    /// found, it returns and leaves both links unset.
    /// </summary>
    public void Init()
    {
        if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
        {
            _witchStateMachine = root.GetComponentInChildren<WitchStateMachine>();
            if (_witchStateMachine == null)
            {
                return;
            }

            _petStateMachine._witch = _witchStateMachine._witch;
                        
            _witchStateMachine._pet = this;
        }
    }


    /// <summary>
    /// Reacts only while the princess is idle or in a light reaction (EmptyState, PerfState,
    /// TouchedState or Surprise); in any other state the combo is dropped. Every combo count starts
    /// the same surprise state.
    /// </summary>
    public override void Combo(int combo)
    {
        if (_petStateMachine.currentStateName != StateEnum.EmptyState 
            && _petStateMachine.currentStateName != StateEnum.PerfState
            && _petStateMachine.currentStateName != StateEnum.TouchedState
            && _petStateMachine.currentStateName != StateEnum.Surprise)
        {
            return;
        }

        Surprise();
    }
    
    /// <summary>
    /// Runs only on the frame the left button goes down, and only while the princess is idle. A ray
    /// of up to 2000 units from the player camera must hit the object named by choose. Accepted
    /// clicks cycle through the actions: the counter goes 0 to 1 (perf), then 2 (touch or perf),
    /// then 3 (bored). After 3 it is reset to 0, so the fourth click plays perf again.
    /// </summary>
    protected override void TouchActor()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (_petStateMachine.currentState.stateName != StateEnum.EmptyState)
            {
                return;
            }
            // 鼠标点击射线
            if (_playerCamera != null)
            {
                Ray ray = _playerCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 2000))
                {
                    if (hit.transform.name == choose)
                    {
                        _randomState++;
                        time = 5f;
                        FreeTimeAction(_randomState);
                        // The reset comes after FreeTimeAction so that the value 3 still reaches
                        // it.
                        if (_randomState >= 3)
                        {
                            _randomState = 0;
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Counts down only while idle. On reaching zero it picks a new interval of 7 to 14 whole
    /// seconds and a random action from 1 to 3. Outside EmptyState the timer is refilled on every
    /// call with a float from 8 to 11, so the countdown starts over after each action. Example:
    /// randomTime 0.01 minus a 0.02-second frame gives -0.01, which fires an action.
    /// </summary>
    public override void RandomAction()
    {   
        if (_petStateMachine.currentStateName == StateEnum.EmptyState)
        {
            randomTime -= Time.deltaTime;
            if (randomTime <= 0)
            {
                randomTime = Random.Range(7, 15);
                FreeTimeAction(Random.Range(1, 4));
            }
        }
        else
        {
            randomTime = Random.Range(8f, 11f);
        }
    }

    /// <summary>
    /// Maps 1 to perf, 2 to touch in battle levels or perf elsewhere, and 3 to bored; any other
    /// value does nothing.
    /// </summary>
    public override void FreeTimeAction(int a)
    {
        switch (a)
        {
            case 1:
                Perf();
                break;
            case 2:
                if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
                {
                    Touch();
                }
                else
                {
                    Perf();   
                }
                break;
            case 3:
                Bored();
                break;
        }
    }
    
    public override void PlayAnimation()
    {
    }

    /// <summary>
    /// The count is read before the loop because each Dequeue shrinks the queue, so exactly the
    /// items present on entry are handled. Cake starts Magic1, FryingPan starts Magic2, and other
    /// item types are removed with no effect.
    /// </summary>
    public override void Play()
    {
        int num = itemTypeSequence.Count;

        if (num == 0)
        {
            return;
        }
        for (int i = 1; i <= num; i++)
        {
            ItemTypeEnum itemType = itemTypeSequence.Dequeue();
            switch (itemType)
            {
                case ItemTypeEnum.Cake:
                    if (_petStateMachine.currentStateName == StateEnum.Magic1 && _petStateMachine.currentStateName == StateEnum.Magic2)
                    {
                        return;
                    }
                    Magic1();
                    break;
                case ItemTypeEnum.FryingPan:
                    if (_petStateMachine.currentStateName == StateEnum.Magic1 && _petStateMachine.currentStateName == StateEnum.Magic2)
                    {
                        return;
                    }
                    Magic2();
                    break;
            }
        }
    }


    /// <summary>
    /// Every state starter below follows this pattern: a fresh StateDataObject and
    /// PrincessStateCollection2 holding one new state with interrupt level Interrupt, handed to the
    /// state machine. Idle alone skips the call when the princess is already in EmptyState.
    /// </summary>
    private void Idle()
    {
        if (_petStateMachine.currentStateName == StateEnum.EmptyState)
        {
            return;
        }
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();
        
        PrincessEmptyState emptyState = new PrincessEmptyState();

        emptyState.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(emptyState);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Surprise()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessSurpriseState surprise = new PrincessSurpriseState();

        surprise.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(surprise);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Bored()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessBoredState bored = new PrincessBoredState();

        bored.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(bored);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Touch()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessTouchedState touched = new PrincessTouchedState();

        touched.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(touched);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }


    /// <summary>
    /// Attacks are not started while Magic1 or Magic2 is the current state.
    /// </summary>
    private void Attack1()
    {
        if (_petStateMachine.currentStateName == StateEnum.Magic1 || _petStateMachine.currentStateName == StateEnum.Magic2)
        {
            return;
        }
        
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessAttack1State attack1 = new PrincessAttack1State();

        attack1.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(attack1);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Attack2()
    {
        if (_petStateMachine.currentStateName == StateEnum.Magic1 || _petStateMachine.currentStateName == StateEnum.Magic2)
        {
            return;
        }
        
        
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessAttack2State attack2 = new PrincessAttack2State();

        attack2.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(attack2);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Magic1()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessMagic1State magic1 = new PrincessMagic1State();

        magic1.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(magic1);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Magic2()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessMagic2State magic2 = new PrincessMagic2State();

        magic2.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(magic2);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    /// <summary>
    /// While the princess is in a magic state, only the Magic1 damage is reported to the UI and no
    /// hit plays; otherwise Hit1 starts the hit state.
    /// </summary>
    private void Dizzy1()
    {
        if (_petStateMachine.currentStateName == StateEnum.Magic1 || _petStateMachine.currentStateName == StateEnum.Magic2)
        {
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage);
        } else
        {
            Hit1();
        }
    }
	
	/// <summary>
	/// With magic1 set and magic2 clear, the hit waits on the witch's state; otherwise magic1 is
	/// cleared and the Magic1 damage is reported at once.
	/// </summary>
	public void CanBeHit1()
    {
		if (magic1 && !magic2)
        {
			WaitForWitchMagic1();		
		} else
        {
			magic1 = false;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage); 
		}
	}
	
    /// <summary>
    /// Checks the witch one frame later. In Magic1State it clears magic1 and plays Hit1, unless the
    /// enemy is about to die. In Magic2State it only reports the Magic1 damage. In VictoryState or
    /// LoseState it stops. Any other witch state schedules another check, so polling goes on frame
    /// by frame until one of these cases is met.
    /// </summary>
    public void WaitForWitchMagic1()
    {
        ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
            if (_witchStateMachine.currentStateName == WitchStateEnum.Magic1State)  
            {
                if (!TileGameManager.Instance.enemyWillDie)
                {
                    magic1 = false;
                    Hit1();
                }
            } else if (_witchStateMachine.currentStateName == WitchStateEnum.Magic2State)
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage); 
            }  else
            {
                if (_witchStateMachine.currentStateName == WitchStateEnum.VictoryState || _witchStateMachine.currentStateName == WitchStateEnum.LoseState)
                {
                    return;
                }
                WaitForWitchMagic1(); 
            }
        });
    }

    /// <summary>
    /// Same as Dizzy1, but with Hit2 and the Magic2 damage value.
    /// </summary>
    private void Dizzy2()
    {
        if (_petStateMachine.currentStateName == StateEnum.Magic1 || _petStateMachine.currentStateName == StateEnum.Magic2)
        {
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, ConfigContext.Instance.configFiles.Damage.Witch_Magic2Damage);
        } else
        {
            Hit2();
        }
    }
    
    /// <summary>
    /// Waits for the witch's Magic2State, then clears magic1 and plays Hit2, unless the enemy is
    /// about to die.
    /// </summary>
    public void WaitForWitchMagic2()
    {
        ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
            if (_witchStateMachine.currentStateName == WitchStateEnum.Magic2State)
            {
                if (!TileGameManager.Instance.enemyWillDie)
                {
                    magic1 = false;
                    Hit2();
                }
            } else
            {
                // A witch victory or loss ends the polling chain here.
                if (_witchStateMachine.currentStateName == WitchStateEnum.VictoryState || _witchStateMachine.currentStateName == WitchStateEnum.LoseState)
                {
                    return;
                }
                WaitForWitchMagic1(); 
            }
        });
    }

    /// <summary>
    /// In PrincessBeHitBehavior the Hit1State path plays the clip and sends the Magic1 damage after
    /// the state's delay.
    /// </summary>
    private void Hit1()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessHit1State hit1 = new PrincessHit1State();

        hit1.interrupt = InterruptLevelEnum.Interrupt;
        
        
        stateCollection.AddState(hit1);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Hit2()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessHit2State hit2 = new PrincessHit2State();

        hit2.interrupt = InterruptLevelEnum.Interrupt;
        
        stateCollection.AddState(hit2);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void WrongMove()
    {
    }

    /// <summary>
    /// Public, so code outside this class can start the perf state as well.
    /// </summary>
    public void Perf()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessPerfState perf = new PrincessPerfState();

        perf.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(perf);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    private void Lose()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessLoseState lose = new PrincessLoseState();

        lose.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(lose);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }
    
    private void OnWin()
    {
        StateDataObject stateData = new StateDataObject();

        PrincessStateCollection2 stateCollection = new PrincessStateCollection2();

        PrincessVictoryState victory = new PrincessVictoryState();

        victory.interrupt = InterruptLevelEnum.Interrupt;

        stateCollection.AddState(victory);
        
        _petStateMachine.StartSequenceCollection(stateCollection, stateData);
    }

    /// <summary>
    /// Plays the resurrection effect at the princess's current position without changing her state.
    /// </summary>
    void Resurrection()
    {
        EffectLibrary.GetInstance().Resurrection(transform.position);
    }
    
}
