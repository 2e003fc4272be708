/*
 * A first-in, first-out queue of witch states for one sequence. AddState appends to the end, so
 * states leave in the order they were added.
 */
using UnityEngine;
using System.Collections;


using System.Collections.Generic;

public class WitchStateCollection
{
    public Queue<WitchBaseState> stateSequence;


    private PrincessStateMachine _petStateMachine;




    public WitchStateCollection()
    {

        stateSequence = new Queue<WitchBaseState>();

    }

    public void AddState(WitchBaseState state)
    {
        stateSequence.Enqueue(state);
    }


}
