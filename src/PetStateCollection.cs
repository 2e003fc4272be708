/*
 * Keeps tile states in a first-in, first-out queue; AddState appends to the tail, so dequeuing
 * returns them in the order they were added.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PetStateCollection
{
    public Queue<TileBaseState> stateSequence;
    private TileStateMachine _petStateMachine;

    public PetStateCollection()
    {
        stateSequence = new Queue<TileBaseState>();
    }
    
    public void AddState(TileBaseState state)
    {
        stateSequence.Enqueue(state);
    }
  
}
