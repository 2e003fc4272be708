/*
 * Drives the witch character's idle gestures and reactions. Each action method builds a one-state
 * WitchStateCollection with a fresh StateDataObject and hands it to the WitchStateMachine that
 * Start fetches from the same GameObject. Init must run after Start; in battle levels it links
 * this witch and a Princess found under root to each other's state machines. While the machine
 * sits in EmptyState, RandomAction counts down a random timer and TouchActor reacts to clicks on
 * the collider named EnemyCollider; both route through FreeTimeAction. Play drains the queued item
 * types into hit-by-magic states, and Combo schedules an Annoyed reaction half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
[Serializable]
public class Witch : Actor
{
    /// <summary>
    /// Assigned in Start. Every action method below goes through it, so none of them may be called
    /// before Start has run.
    /// </summary>
    public WitchStateMachine _witchStateMachine;
    private GameObject Evilness_Lord;
    void Awake()
    {
        animator = GetComponent<Animator>();
        // Layer 1 is given full weight only when the controller has a second layer; a single-layer
        // controller is left as it is.
        if (animator.layerCount >= 2)
        {
            animator.SetLayerWeight(1, 1.0f);
        }
        _randomState = 0;
        time = 5;
        // The int overload of Random.Range excludes its upper bound, so the first idle gesture
        // comes after 5 to 12 whole seconds.
        randomTime = UnityEngine.Random.Range(5, 13);
        // Play consumes this queue; it starts empty.
        itemTypeSequence = new Queue<ItemTypeEnum>();
    }
    // Use this for initialization
    void Start()
    {
        _witchStateMachine = GetComponent<WitchStateMachine>();
        Evilness_Lord = gameObject;

    }

    public void Init()
    {
        if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
        {
            // Only in battle levels. If no Princess exists under root, the method returns and
            // nothing is linked, so code that reads _pet (Attack1, Attack2) must not run in that
            // case.
            _witchStateMachine._pet = root.GetComponentInChildren<Princess>();
            if(_witchStateMachine._pet == null)
            {
                return;
            }
            // After these two lines the pet's machine can reach this witch, and the pet shares
            // this witch's state machine reference.
            _witchStateMachine._pet._petStateMachine._witch = this;
            _witchStateMachine._pet._witchStateMachine = _witchStateMachine;
        }

    }

    protected override void TouchActor()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Clicks are ignored while any state other than EmptyState is running, so a click
            // never interrupts a reaction or an attack.
            if (_witchStateMachine.currentStateName != WitchStateEnum.EmptyState)
            {
                return;
            }
            if (_playerCamera != null)
            {
                Ray screenRay = _playerCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo = new RaycastHit();

                // A click counts only if the ray hits, within 2000 units, an object whose name is
                // exactly EnemyCollider.
                if (Physics.Raycast(screenRay, out hitInfo, 2000) && hitInfo.transform.name == "EnemyCollider")
                {
                    // The counter goes 1, then 2, then resets. The first click gives 1 (Perf); the
                    // second gives 2 (NodNo) and resets the counter to 0. Clicks therefore
                    // alternate between the two gestures, and each click sets time back to 5.
                    _randomState++;
                    time = 5f;
                    FreeTimeAction(_randomState);
                    if (_randomState >= 2)
                        _randomState = 0;
                }
            }
        }
    }
    public override void FreeTimeAction(int a)
    {
        // 1 plays Perf and 2 plays NodNo. Any other value, including 0, does nothing.
        switch (a)
        {
            case 1:
                Perf();
                break;
            case 2:
                NodNo();
                break;
            default:
                break;
        }
    }

    public override void RandomAction()
    {
        // The timer runs down only while the machine is idle in EmptyState. Any active state
        // re-rolls it to 6 to 15 seconds, so the next idle gesture comes at least 6 seconds after
        // the machine returns to EmptyState.
        if (_witchStateMachine.currentStateName == WitchStateEnum.EmptyState)
        {
            randomTime -= Time.deltaTime;
            if (randomTime <= 0)
            {
                // The next wait is 7 to 14 whole seconds. Random.Range(1, 3) yields 1 or 2, so
                // Perf and NodNo are equally likely.
                randomTime = UnityEngine.Random.Range(7, 15);
                FreeTimeAction(UnityEngine.Random.Range(1, 3));
            }
        }
        else
        {
            randomTime = UnityEngine.Random.Range(6f, 15f);
        }
    }
    public override void PlayAnimation()
    {
    }

    public override void Combo(int combo)
    {
        // The state check runs after the 0.5 s delay, so it sees the state at that moment, not at
        // call time. Annoyed starts only if the witch is then idle or in a non-combat gesture;
        // hit, attack, lose and victory states are left alone. The combo argument is not read.
        ScheduledTaskManager.main.WaitFor(0.5f).Then(() =>
        {
            if (_witchStateMachine.currentStateName == WitchStateEnum.EmptyState ||
                _witchStateMachine.currentStateName == WitchStateEnum.PerfState ||
                _witchStateMachine.currentStateName == WitchStateEnum.NoWayState ||
                _witchStateMachine.currentStateName == WitchStateEnum.AnnoyedState)
            {
                Annoyed();
            }
        });

    }

    public override void Play()
    {
        // The count is read before the loop because Dequeue shrinks the queue. Every queued item
        // is consumed. Cake maps to HitByMagic1 and FryingPan to HitByMagic2; any other item type
        // is dropped without effect.
        int _count = itemTypeSequence.Count;
        if (_count == 0)
        {
            return;
        }
        else
        {
            for (int i = 1; i <= _count; i++)
            {
                ItemTypeEnum itemType = itemTypeSequence.Dequeue();
                switch (itemType)
                {
                    case ItemTypeEnum.Cake:
                        HitByMagic1();
                        break;
                    case ItemTypeEnum.FryingPan:
                        HitByMagic2();
                        break;
                    default:
                        break;
                }
            }
        }
    }
    public void Lose()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var loseState = new WitchLoseState();
        // Lose is the only action in this class whose state uses InterruptLevelEnum.Ignored; every
        // other action uses Interrupt.
        loseState.interrupt = InterruptLevelEnum.Ignored;

        sequence1.AddState(loseState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    public void OnWin()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var victoryState = new WitchVictoryState();
        victoryState.interrupt = InterruptLevelEnum.Interrupt;

        sequence1.AddState(victoryState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }
    public void Perf()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var perfState = new WitchPerfState();
        perfState.interrupt = InterruptLevelEnum.Interrupt;

        sequence1.AddState(perfState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    public void NodNo()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var noWayState = new WitchNoWayState();
        noWayState.interrupt = InterruptLevelEnum.Interrupt;

        sequence1.AddState(noWayState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    void Annoyed()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var annoedState = new WitchAnnoyedState();
         annoedState.interrupt = InterruptLevelEnum.Interrupt;

        sequence1.AddState(annoedState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    void WrongMove()
    {
    }

    void Attack1()
    {
        // The attack is skipped while the pet is in its own Magic1 or Magic2 state. This reads
        // _pet, so Init must have linked a Princess first.
        if (_witchStateMachine._pet._petStateMachine.currentStateName == StateEnum.Magic1 || _witchStateMachine._pet._petStateMachine.currentStateName == StateEnum.Magic2)
        {
            return;
        }
        else
        {
            Magic1();
        }
    }
    void FourSteps()
    {
    }
    void Magic1()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var magic1State = new WitchMagic1State();
        magic1State.interrupt = InterruptLevelEnum.Interrupt;

        sequence1.AddState(magic1State);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    void Attack2()
    {
        // Same pet-state guard as Attack1, leading to Magic2.
        if (_witchStateMachine._pet._petStateMachine.currentStateName == StateEnum.Magic1 || _witchStateMachine._pet._petStateMachine.currentStateName == StateEnum.Magic2)
        {
            return;
        }
        else
        {
            Magic2();
        }
    }
    void Magic2()
    {
        StateDataObject dataObject1 = new StateDataObject();
        WitchStateCollection sequence1 = new WitchStateCollection();
        var magic2State = new WitchMagic2State();
        magic2State.interrupt = InterruptLevelEnum.Interrupt;

        sequence1.AddState(magic2State);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    void HitByAttack1()
    {
        // If the witch is already in a magic-hit state, no new hit state starts. Only the
        // Princess_Attack1Damage amount is sent to the UI, so health still drops while the
        // magic-hit animation keeps playing.
        if (_witchStateMachine.currentStateName == WitchStateEnum.HitByMagic1 || _witchStateMachine.currentStateName == WitchStateEnum.HitByMagic2)
        {
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnWitchBloodDecreaseDir, (object)ConfigContext.Instance.configFiles.Damage.Princess_Attack1Damage);
        }
        else
        {
            StateDataObject dataObject1 = new StateDataObject();
            var hitState = new WitchHitByAttack1State();
            hitState.interrupt = InterruptLevelEnum.Interrupt;
            WitchStateCollection sequence1 = new WitchStateCollection();

            sequence1.AddState(hitState);
            _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
        }
    }

    void HitByAttack2()
    {
        // Same rule as HitByAttack1, using the Attack2 damage value.
        if (_witchStateMachine.currentStateName == WitchStateEnum.HitByMagic1 || _witchStateMachine.currentStateName == WitchStateEnum.HitByMagic2)
        {
            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnWitchBloodDecreaseDir, (object)ConfigContext.Instance.configFiles.Damage.Princess_Attack2Damage);
        }
        else
        {
            StateDataObject dataObject1 = new StateDataObject();
            var hitState = new WitchHitByAttack2State();
            hitState.interrupt = InterruptLevelEnum.Interrupt;
            WitchStateCollection sequence1 = new WitchStateCollection();

            sequence1.AddState(hitState);
            _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
        }
    }

    void HitByMagic1()
    {
        // Unlike the attack hits, magic hits always start a new state, whatever the current one
        // is.
        StateDataObject dataObject1 = new StateDataObject();
        var hitState = new WitchHitByMagic1State();
        hitState.interrupt = InterruptLevelEnum.Interrupt;
        WitchStateCollection sequence1 = new WitchStateCollection();


        sequence1.AddState(hitState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    void HitByMagic2()
    {
        StateDataObject dataObject1 = new StateDataObject();
        var hitState = new WitchHitByMagic2State();
        hitState.interrupt = InterruptLevelEnum.Interrupt;
        WitchStateCollection sequence1 = new WitchStateCollection();

        sequence1.AddState(hitState);
        _witchStateMachine.StartSequenceCollection(sequence1, dataObject1);
    }

    void OnDestroy()
    {
    }
}
