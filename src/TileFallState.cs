/*
 * A falling-tile state whose OnEnter only logs a message. It also has a coroutine that sets a
 * target below the board and loops each frame until stopped, and a ground-reached handler that
 * logs the time and stops _dropRoutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileFallState : TileBaseState
{
    private TileStateData _data;

    private float _dropDamp;
    private float _dropSpeed;

    private Task _dropRoutine;

    public TileFallState()
    {

    }

    public override void InitState()
    {
        base.InitState();
    }

    public override void OnEnter(object data)
    {
        Debug.Log ("FALL STATE!!!!!");
    }

    /// <summary>
    /// falls down
    /// </summary>
    /// <returns>The routine.</returns>
    IEnumerator DropRoutine()
    {
        float elapsed = 0;
        float speed = 0;        
        // The target is y = -10 at the tile's current x and z.
        Vector3 targetPosition = new Vector3(_transform.position.x, -10, _transform.position.z);

        yield return new WaitForSeconds(0);
        // Yields one frame per pass and ends only when its Task is stopped.
        while (true)
        {
            yield return null;
        }
    }	

	/// <summary>
	/// 奖励棋子落地
	/// </summary>
	/// <param name="state">State.</param>
	void OnDropGroundReached (TileBaseState state)
	{
        Debug.Log ("reached ground!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + Time.time);
		_dropRoutine.Stop ();
	}

    public override void OnExit()
    {
    }
}
