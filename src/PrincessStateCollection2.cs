/*
 * Holds an ordered queue of states; the machine drains it into its own running sequence when the
 * collection is started or processed.
 */
using System.Collections.Generic;

public class PrincessStateCollection2
{
	public Queue<PrincessBaseState> stateSequence ;

	PrincessStateMachine _petStateMachine;
	
	public PrincessStateCollection2 ()
	{
		stateSequence = new Queue<PrincessBaseState>();
	}
	
	public void AddState(PrincessBaseState state)
	{
		stateSequence.Enqueue(state);
	}
}
