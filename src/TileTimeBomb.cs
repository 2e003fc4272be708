/*
 * Time bomb tile built on the ordinary tile states that counts down by one for each finished move.
 * The first Update after creation or destruction sets the count from the tile's durability and
 * subscribes to TileGameManager's move-finished event. Each new move lowers the count and shows it
 * on the tile label, starts a warning effect once the count is 5 or less, and at 0 plays an
 * explosion, ends the game and destroys the tile. Destroying the bomb earlier unsubscribes and
 * plays a dispersed effect instead.
 */
using UnityEngine;

public class TileTimeBomb : TileNormal
{
    private int count;  //等步数响爆炸
    private bool isMoveFinishEnventAdded = false;
    bool ignoreFirstTime = false;   //忽略第一次
    bool isWarning = false; //能否播放动画

    private int _oldMoves = 0;
    private float lastMoveTimes = -10000;

    public TileTimeBomb(Tile tile) : base(tile)
    {

    }
    public void ResetSpriteAfterElmentChange()
    {
        // Sets the label font, then builds the sprite name from "TimedBomb" plus an element
        // suffix; an element with no case keeps the bare name.
        stateMachine.transform.GetComponent<tk2dTextMesh>().font = GetFontTool.GetInstance().fZCY;
        string spName = "TimedBomb";
        switch (_tile.tileElementType)
        {
            case TileElementEnum.TileFire:
                spName += "Fire";
                break;
            case TileElementEnum.TileFlower:
                spName += "Flower";
                break;
            case TileElementEnum.TileMashroom:
                spName += "Marshroom";
                break;
            case TileElementEnum.TileSun:
                spName += "Sun";
                break;
            case TileElementEnum.TileTree:
                spName += "Tree";
                break;
            case TileElementEnum.TileWater:
                spName += "Water";
                break;
            default:
                break;
        }
        _tile.tileSprite.SetSprite(spName);
    }

    public override void ResetWhenConvert()
    {
        base.ResetWhenConvert();

        _tile.TileLabel.text = " ";

        TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinished;
    }

    private void OnMoveFinished(int curMoves)
    {
        // If the tile has been converted to another type, it unsubscribes and clears its label
        // instead of counting.
        if (_tile.tileType != TileTypeEnum.TimeBomb)
        {
            TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinished;
            _tile.TileLabel.text = " ";
            return;
        }
        else
        {
            // Only a move number higher than any seen before counts, so repeated events for the
            // same move are skipped.
            if (_oldMoves < curMoves)
            {
                _oldMoves = curMoves;
            }
            else
            {
                return;
            }
        }
        // A second guard compares against the manager's currentMoveTimes, so one move lowers the
        // count at most once.
        if (_tile.gameObject.activeSelf && (lastMoveTimes != TileGameManager.Instance.currentMoveTimes))
        {
            lastMoveTimes = TileGameManager.Instance.currentMoveTimes;
            count--;
            if (count < 0)
            {
                count = 0;
            }
            _tile.TileLabel.text = count.ToString();

            if (!isWarning && count <= 5)
            {
                isWarning = true;

                // The warning effect is created one frame later and parented to the tile, with a
                // local z of the tile's world z minus 1.
                ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
                {
                    _parObject = EffectLibrary.GetInstance().GetWarningEffect(_tile.GetPosition());
                    _parObject.transform.parent = _tile.transform;
                    Vector3 pos = _tile.transform.position;
                    _parObject.transform.localPosition = new Vector3(0, 0, pos.z - 1);
                });
            }

            if (count <= 0)
            {
                Debug.Log("Bomb!  GAMEOVER!");//这里实施 炸弹爆炸
                ObjectPoolManager.Unspawn(_parObject);
                EffectLibrary.GetInstance().PlayExplosionEffect(_tile.GetPosition());
                ConditionManager.Instance.EndGameAfterBomb();
                GoDestroyState(null);
            }
        }
    }

    public override void Update()
    {
        if (isMoveFinishEnventAdded == false)
        {
            isMoveFinishEnventAdded = true;
            // A durability of -1 takes the count from ConditionConfig.timeBombDurability;
            // otherwise the tile's durability is used. For example, a count of 8 reaches 5 and
            // starts the warning after the third move, and explodes after the eighth.
            if (_tile.durability == -1)
            {
                count = ConditionConfig.Instance.timeBombDurability;
            }
            else
            {
                count = _tile.durability;
            }
            _tile.TileLabel.text = count.ToString();
            TileGameManager.Instance.OnMoveFinishedEvent += OnMoveFinished;
            lastMoveTimes = -10000;
        }
    }

    public override void GoDestroyState(object data)
    {
        if (stateMachine.currentState != destroyState)
        {
            _tile.TileLabel.text = " ";
            TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinished;
            if (count > 0)
            {
                EffectLibrary.GetInstance().PlayDispersedEffect(_tile.GetPosition());
            }
            stateMachine.GoToState(destroyState, data);
            // Clearing these flags lets the next Update set the count and subscribe again if the
            // tile is reused.
            isMoveFinishEnventAdded = false;
            ignoreFirstTime = false;
            _oldMoves = 0;
            isWarning = false;
        }
    }
}
