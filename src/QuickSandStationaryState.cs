/*
 * Holds a quicksand tile in place: every entry marks its container as a filled, sand-covered
 * obstacle, and leaving clears the sand and obstacle flags again.
 */
using UnityEngine;

public class QuickSandStationaryState : TileBaseState {

    public override void InitState() {
        base.InitState();
        stateName = StateEnum.QuickSandStationaryState;
        _currentContainer.containerState = TileContainerStateEnum.Filled;
        _currentContainer.isObstacle = true;
        _currentContainer.haveStockTile = false;
        _currentContainer.hasSand = true;
        // Cleared so a later destroy can notify the spawner again.
        _currentContainer.triggeredToSpawn = false;
    }

    public override void OnEnter(object data) {
    }

    public override void OnExit() {
        _currentContainer.hasSand = false;
        _currentContainer.isObstacle = false;
    }
}
