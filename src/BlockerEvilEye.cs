/*
 * Implements an obstacle that occupies its container and, on each finished move, alternately
 * freezes and releases the ordinary tiles in the containers around it. At construction it marks
 * its own container as a filled obstacle, places eight probe points just outside that container's
 * edges and corners, and casts short rays from them to find up to eight neighbouring containers
 * once. After an odd move count it blocks those neighbours and fades their tile materials toward
 * gray. After an even count it fades them back and clears the flags once the board stops dropping
 * and sliding. Destroy releases any frozen neighbours, updates column counters and unspawns the
 * object after a configured pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 惡眼：每一步棋交替凍結（變灰）與解凍鄰近的一般方塊（在 TileGameManager.OnMoveFinishedEvent 觸發）
public class BlockerEvilEye : BlockerBase
{
    private Task _destroyRoutine;
    /// <summary>
    /// Overwritten for every renderer that starts a fade, so it holds only the most recently
    /// started routine.
    /// </summary>
    private Task _grayTileRoutine;
    private float _destroyPause;
    private RayCaster _rayCaster;
    private TileContainerBase _currentContainer;
    private int _cLayerMask;
    private TileContainerBase _neighborUp;
    private TileContainerBase _neighborLeft;
    private TileContainerBase _neighborRight;
    private TileContainerBase _neighborDown;
    private TileContainerBase _neighborLeftUp;
    private TileContainerBase _neighborRightUp;
    private TileContainerBase _neighborLeftDown;
    private TileContainerBase _neighborRightDown;
    /// <summary>
    /// Only containers this eye managed to book go in here, and freeze and unfreeze walk this list
    /// alone; the eight direction fields are set even when another eye already booked that
    /// container.
    /// </summary>
    private List<TileContainerBase> _neighbourList;

    //ray cast points
    private Vector3 _rightRayCastPoint;
    private Vector3 _leftRayCastPoint;
    private Vector3 _upRayCastPoint;
    private Vector3 _downRayCastPoint;
    private Vector3 _rightUpRayCastPoint;
    private Vector3 _rightDownRayCastPoint;
    private Vector3 _leftUpRayCastPoint;
    private Vector3 _leftDownRayCastPoint;

    /// <summary>
    /// Starts at 0, so a first event reporting move 0 is ignored; it also records the parity that
    /// Destroy reads to tell whether neighbours are still frozen.
    /// </summary>
    private int lastMoveCount;
    //step1: read blocker and init
    public BlockerEvilEye(Blocker blocker)
    {
        ownerBlocker = blocker;
        _stateMachine = blocker.stateMachine;
        InitBlocker();
    }

    private void InitBlocker()
    {
        // The contains check keeps the container from being listed twice if it is already
        // registered as an obstacle.
        if (!TileGameManager.Instance.obstacleContainers.Contains(ownerBlocker.currentContainer))
        {
            TileGameManager.Instance.obstacleContainers.Add(ownerBlocker.currentContainer);
        }
        _transform = ownerBlocker.GetTransform();
        _rayCaster = ownerBlocker.rayCaster;
        _cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
        TileGameManager.Instance.OnMoveFinishedEvent += OnMoveFinishedEvent;
       _currentContainer = ownerBlocker.currentContainer;
        ownerBlocker.currentContainer.isObstacle = true;
        ownerBlocker.currentContainer.haveStockTile = false;
        ownerBlocker.currentContainer.proletariatContainer = false;
        ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Filled;
        // The order matters: ray points need _transform and _currentContainer set above, and
        // CacheNeighbors needs the ray points.
        InitRayPosition();
        DressMe();
        InitDurability();
        CacheNeighbors();
    }

    private void CacheNeighbors()
    {
        _neighbourList = new List<TileContainerBase>();
        // Each ray starts just past the container edge and reaches 0.3 units, so it can only hit
        // the adjacent container in that direction.
        RaycastHit2D resultDown = _rayCaster.CastRayDown(_downRayCastPoint, 0.3f, _cLayerMask);
        if (resultDown.collider)
        {
            _neighborDown = resultDown.transform.GetComponent<TileContainerBase>();
            // The booking flag keeps two eyes from sharing a neighbour: the first eye to cache a
            // container claims it, and later eyes skip it.
            if (!_neighborDown.isBookedByEye)
            {
                _neighborDown.isBookedByEye = true;
                _neighbourList.Add(_neighborDown);
            }
        }
        RaycastHit2D resultUp = _rayCaster.CastRayUp(_upRayCastPoint, 0.3f, _cLayerMask);
        if (resultUp.collider)
        {
            _neighborUp = resultUp.transform.GetComponent<TileContainerBase>();
            if (!_neighborUp.isBookedByEye)
            {
                _neighborUp.isBookedByEye = true;
                _neighbourList.Add(_neighborUp);
            }
        }
        RaycastHit2D resultLeft = _rayCaster.CastRayLeft(_leftRayCastPoint, 0.3f, _cLayerMask);
        if (resultLeft.collider)
        {
            _neighborLeft = resultLeft.transform.GetComponent<TileContainerBase>();
            if (!_neighborLeft.isBookedByEye)
            {
                _neighborLeft.isBookedByEye = true;
                _neighbourList.Add(_neighborLeft);
            }
        }
        RaycastHit2D resultRight = _rayCaster.CastRayRight(_rightRayCastPoint, 0.3f, _cLayerMask);
        if (resultRight.collider)
        {
            _neighborRight = resultRight.transform.GetComponent<TileContainerBase>();
            if (!_neighborRight.isBookedByEye)
            {
                _neighborRight.isBookedByEye = true;
                _neighbourList.Add(_neighborRight);
            }
        }

        RaycastHit2D resultLeftDown= _rayCaster.CastRayLeftDown(_leftDownRayCastPoint, 0.3f, _cLayerMask);
        if (resultLeftDown.collider)
        {
            _neighborLeftDown = resultLeftDown.transform.GetComponent<TileContainerBase>();
            if (!_neighborLeftDown.isBookedByEye)
            {
                _neighborLeftDown.isBookedByEye = true;
                _neighbourList.Add(_neighborLeftDown);
            }
        }

        RaycastHit2D resultRightDown = _rayCaster.CastRayRightDown(_rightDownRayCastPoint, 0.3f, _cLayerMask);
        if (resultRightDown.collider)
        {
            _neighborRightDown = resultRightDown.transform.GetComponent<TileContainerBase>();
            if (!_neighborRightDown.isBookedByEye)
            {
                _neighborRightDown.isBookedByEye = true;
                _neighbourList.Add(_neighborRightDown);
            }
        }

        RaycastHit2D resultLeftUp = _rayCaster.CastRayLeftUp(_leftUpRayCastPoint, 0.3f, _cLayerMask);
        if (resultLeftUp.collider)
        {
            _neighborLeftUp = resultLeftUp.transform.GetComponent<TileContainerBase>();
            if (!_neighborLeftUp.isBookedByEye)
            {
                _neighborLeftUp.isBookedByEye = true;
                _neighbourList.Add(_neighborLeftUp);
            }
        }

        RaycastHit2D resultRightUp = _rayCaster.CastRayRightUp(_rightUpRayCastPoint, 0.3f, _cLayerMask);
        if (resultRightUp.collider)
        {
            _neighborRightUp = resultRightUp.transform.GetComponent<TileContainerBase>();
            if (!_neighborRightUp.isBookedByEye)
            {
                _neighborRightUp.isBookedByEye = true;
                _neighbourList.Add(_neighborRightUp);
            }
        }
    }
    private void InitRayPosition()
    {
        // Each point sits half the container size plus 0.05 from the centre; for a 1×1 container
        // at (0,0), the right point is (0.55, 0, 0) and the up point is (0, 0.55, 0).
        Vector3 rightStep = new Vector3(_currentContainer.GetContainerSize().x * 0.5f + 0.05f, 0, 0);
        _rightRayCastPoint = _transform.position + rightStep;

        Vector3 leftStep = new Vector3(-_currentContainer.GetContainerSize().x * 0.5f - 0.05f, 0, 0);
        _leftRayCastPoint = _transform.position + leftStep;

        Vector3 upStep = new Vector3(0, _currentContainer.GetContainerSize().y * 0.5f + 0.05f, 0);
        _upRayCastPoint = _transform.position + upStep;

        Vector3 downStep = new Vector3(0, -_currentContainer.GetContainerSize().y * 0.5f - 0.05f, 0);
        _downRayCastPoint = _transform.position + downStep;

        // Diagonal points offset both axes by the same edge margin, which lands the probe just
        // outside the matching corner.
        Vector3 leftUpStep = new Vector3(-_currentContainer.GetContainerSize().x * 0.5f - 0.05f, _currentContainer.GetContainerSize().y * 0.5f + 0.05f, 0);
        _leftUpRayCastPoint = _transform.position + leftUpStep;

        Vector3 rightUpStep = new Vector3(_currentContainer.GetContainerSize().x * 0.5f + 0.05f, _currentContainer.GetContainerSize().y * 0.5f + 0.05f, 0);
        _rightUpRayCastPoint = _transform.position + rightUpStep;

        Vector3 leftDownStep = new Vector3(-_currentContainer.GetContainerSize().y * 0.5f - 0.05f, -_currentContainer.GetContainerSize().y * 0.5f - 0.05f, 0);
        _leftDownRayCastPoint = _transform.position + leftDownStep;

        Vector3 rightDownStep = new Vector3(_currentContainer.GetContainerSize().y * 0.5f + 0.05f, -_currentContainer.GetContainerSize().y * 0.5f - 0.05f, 0);
        _rightDownRayCastPoint = _transform.position + rightDownStep;
    }

    private void DressMe()
    {
        ownerBlocker.blockerSprite.SetSprite(BlockerTypeEnum.EvilEye.ToString());
    }

    /// <summary>
    /// Left empty, and Hit below does nothing, so play does not wear this blocker down through
    /// durability.
    /// </summary>
    public override void InitDurability()
    {
    }

    private void OnMoveFinishedEvent(int currentMoveCount)
    {
        Debug.Log("=============== evil eye event triggered@@");
        // Events that repeat the last move count are dropped, so each move toggles the neighbours
        // at most once.
        if (lastMoveCount != currentMoveCount)
        {
            CheckMove(currentMoveCount);
            lastMoveCount = currentMoveCount;
        }
    }

    private void CheckMove(int move)
    {
          // Parity chooses the action: move 1 gives 1 and freezes, move 2 gives 0 and releases,
          // move 3 freezes again.
          int result = move % 2;
          if (result == 0)
          {
              UnfreezeNeighbour();
          }
          else
          {
              FreezeNeighbour();
          }
    }

    private void FreezeNeighbour()
    {
        foreach (TileContainerBase neighbor in _neighbourList)
        {
            Tile tile = neighbor.GetCurrentTile();
            if (tile != null)
            {
                // Only these tile types are affected; any other tile in a neighbouring container
                // is left as it is.
                if (tile.tileType == TileTypeEnum.Normal ||
                   tile.tileType == TileTypeEnum.MatchFive ||
                   tile.tileType == TileTypeEnum.MatchT ||
                   tile.tileType == TileTypeEnum.SpecialHorizon ||
                   tile.tileType == TileTypeEnum.SpecialVertical ||
                   tile.tileType == TileTypeEnum.Super)
                {
                    Renderer[] tr = tile.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in tr)
                    {
                        // Reading Renderer.material gives this renderer its own material instance,
                        // so the fade changes only this tile and not the shared material.
                        Material mat = r.material;
                        if (mat)
                        {
                            neighbor.isObstacle = true;
                            tile.isBlocked = true;
                            // The flags are set again for every renderer with a material, which
                            // repeats the same assignment; one fade routine starts for each
                            // renderer.
                            _grayTileRoutine = new Task(GrayoutTileRoutine(mat, 0.5f), true);
                        }
                    }
                }
            }
        }
    }
    private void UnfreezeNeighbour()
    {
        foreach (TileContainerBase neighbor in _neighbourList)
        {
            Tile tile = neighbor.GetCurrentTile();
            if (tile != null)
            {
                if (tile.tileType == TileTypeEnum.Normal ||
                    tile.tileType == TileTypeEnum.MatchFive ||
                    tile.tileType == TileTypeEnum.MatchT ||
                    tile.tileType == TileTypeEnum.SpecialHorizon ||
                    tile.tileType == TileTypeEnum.SpecialVertical ||
                    tile.tileType == TileTypeEnum.Super)
                {
                    Renderer[] tr = tile.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in tr)
                    {
                        Material mat = r.material;
                        if (mat)
                        {
                            // Both flags stay true while the fade runs; GrayinTileRoutine clears
                            // them only after the fade and once the board is settled.
                            neighbor.isObstacle = true;
                            tile.isBlocked = true;
                            _grayTileRoutine = new Task(GrayinTileRoutine(tile, neighbor, mat, 0.5f), true);
                        }
                    }
                }
            }
        }
    }

    private IEnumerator GrayoutTileRoutine(Material mat, float factor)
    {
        float elapsedTime = 0;
        float percentage = 0f;
        while (elapsedTime <= 1)
        {
            // With factor 0.5 at 60 fps, each frame adds about 0.033, so the fade takes about 30
            // frames (0.5 s); Mathf.Lerp clamps t, so the last value written is exactly 1.
            elapsedTime += Time.deltaTime / factor;
            percentage = Mathf.Lerp(0.0f, 1.0f, elapsedTime);
            mat.SetFloat("_Satuation", percentage);
            yield return null;
        }
    }

    private IEnumerator GrayinTileRoutine(Tile t, TileContainerBase c, Material mat, float factor)
    {
        float elapsedTime = 0;
        float percentage = 0f;
        while (elapsedTime <= 1)
        {
            elapsedTime += Time.deltaTime / factor;
            // Mirror of the gray-out fade, driving the same shader float from 1 back down to 0
            // over the same time.
            percentage = Mathf.Lerp(1.0f, 0.0f, elapsedTime);
            mat.SetFloat("_Satuation", percentage);
            yield return null;
        }

        // Waiting until drops and slides finish keeps the tile blocked while the board is still
        // settling.
        while (TileGameManager.Instance.isDroping || TileGameManager.Instance.isSliding)
        {
            yield return null;
        }
        t.isBlocked = false;
        c.isObstacle = false;
    }
    public override void Hit()
    {
    }

    public override void Destroy()
    {
        _destroyPause = TileGameManager.Instance.configData.destroyPause;
        ownerBlocker.currentContainer.isObstacle = false;
        // An odd last move means the neighbours are frozen right now, so they are released before
        // the eye goes away.
        if (lastMoveCount % 2 != 0)
        {
            UnfreezeNeighbour();
        }
        ownerBlocker.currentContainer.SetJustDestroiedMarkOn(4);
        ownerBlocker.currentContainer.UpdateGroundContainer();
        ownerBlocker.currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
        ownerBlocker.currentContainer.groundContainer.AddDestroiedColumTileCount(ownerBlocker.currentContainer.destroiedColumTileCount);


        TileGameManager.Instance.obstacleContainers.Remove(ownerBlocker.currentContainer);
        // Disabling the collider keeps rays cast during the destroy pause from hitting this
        // blocker.
        ownerBlocker.GetComponent<Collider2D>().enabled = false;
        
        _destroyRoutine = new Task(DestroyRoutine(), true);
    }

    IEnumerator DestroyRoutine()
    {
        // The event subscription stays live during this pause, so a move that finishes before it
        // ends still toggles the neighbours.
        yield return new WaitForSeconds(_destroyPause);
        TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinishedEvent;
        ownerBlocker.currentContainer.containerState = TileContainerStateEnum.Unfilled;
        TileGameManager.totalTileDestroyCount++;
        ObjectPoolManager.Unspawn(ownerBlocker.gameObject); //coroutine can not be stop when game object is destroied.!!!!!!
    }
}
