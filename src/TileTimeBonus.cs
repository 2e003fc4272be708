/*
 * Time bonus tile on the ordinary tile states that shows "+5" and, when destroyed while still a
 * time bonus, adds 5 to both the condition time and the manager's count time.
 */
using UnityEngine;

public class TileTimeBonus : TileNormal
{
    private int timeToAdd;

    public TileTimeBonus(Tile tile) : base(tile)
    {

    }

    public override void ResetWhenConvert()
    {
        base.ResetWhenConvert();
        _tile.TileLabel.text = " ";
    }
    public override void Update()
    {
        timeToAdd = 5;
        _tile.TileLabel.text = "+" + timeToAdd.ToString();
    }

    public override void GoDestroyState(object data)
    {
        if (stateMachine.currentState != destroyState)
        {
            _tile.TileLabel.text = " ";
            // A tile converted to another type is destroyed without granting time.
            if (_tile.tileType == TileTypeEnum.TimeBonus)
            {
                ConditionManager.Instance.AddTimeInCondition(timeToAdd);
                TileGameManager.Instance.IncreaseCountTime(timeToAdd);
            }
            stateMachine.GoToState(destroyState, data);
        }
    }
}
