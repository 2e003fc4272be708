/*
 * Holds tuning values as public fields and maps blocker and item types onto them. The three
 * lookups return 0 for any type they do not list, and log an error first for the None type, so
 * callers get a number for every input.
 */
using UnityEngine;

public class ScoreData
{
    /// <summary>
    /// The lookups below read the single destroy values and the float attack values, not the match
    /// fields or the combination fields.
    /// </summary>
    public int matchNormal;
    public int matchSpecial;
    public int matchT;
    public int matchFive;
    public int matchSuper;
    public int destroyTwoSpecial;
    public int destroySpecialAndT;
    public int destroyTwoT;
    public int destroyTAndFive;
    public int destroyTwoFive;
    public int destroySpecialAndFive;
    public int destroySpecial;
    public int destroyT;
    public int destroyFive;
    public int destroySuper;
    public int destroyLeftMoveTile;
    public int destroyQuickSand;
	public int destroyColorStar;
    public int destroyIce;
    public int destroyStone;
    public int destroyCage;
    public int destroySpiderWeb;
    public int destroyApple;
    public int destroyCarrot;
    public int destroyHeart;
    public int destroySlingShot;
    public int destroyCake;
    public int destroyMeteor;
    public int destroyLighting;
    public int destroyBowlingBall;
    public int destroyFryingPan;
    /// <summary>
    /// These floats feed GetAttackScoreByItemType; defaultEvilnessAttack and defaultDogAttack are
    /// not mapped by it.
    /// </summary>
    public float heartResume;
    public float slingShotAttack;
    public float cakeAttack;
    public float meteorAttack;
    public float lightingAttack;
    public float bowlingBallAttack;
    public float fryingPanAttack;
    public float defaultEvilnessAttack;
    public float defaultDogAttack;

    /// <summary>
    /// 根据障碍物类型获取消除阻碍物数值
    /// </summary>
    /// <param name="_enum"></param>
    /// <returns></returns>
    public int GetDestroyScoreByBlockerType(BlockerTypeEnum _enum)
    {
        // Related blockers share a value: Ice and HeavyIce both return destroyIce, and
        // CrackedStone, Stone and SpecialStone all return destroyStone.
        int _temp = 0;
        switch (_enum)
        {
            case BlockerTypeEnum.Ice: _temp = destroyIce;
                break;
            case BlockerTypeEnum.HeavyIce: _temp = destroyIce;
                break;
            case BlockerTypeEnum.CrackedStone: _temp = destroyStone;
                break;
            case BlockerTypeEnum.Stone: _temp = destroyStone;
                break;
            case BlockerTypeEnum.QuickSand: _temp = destroyQuickSand;
                break;
            case BlockerTypeEnum.ColorStar: _temp = destroyColorStar;
                break;
            case BlockerTypeEnum.SpecialStone: _temp = destroyStone;
                break;
            case BlockerTypeEnum.Cage: _temp = destroyCage;
                break;
            case BlockerTypeEnum.SpiderWeb: _temp = destroySpiderWeb;
                break;
            // None logs an error but still returns 0, the same result as an unlisted type.
            case BlockerTypeEnum.None: Debug.LogError("No Blocker Type");
                break;
            default:
                break;
        }
        return _temp;
    }

    /// <summary>
    /// Covers Apple and Carrot plus the seven attack items; any other item type yields 0.
    /// </summary>
    public int GetDestroyScoreByItemType(ItemTypeEnum _enum)
    {
        int _temp = 0;
        switch (_enum)
        {
            case ItemTypeEnum.Apple: _temp = destroyApple;
                break;
            case ItemTypeEnum.Carrot: _temp = destroyCarrot;
                break;
            case ItemTypeEnum.Heart: _temp = destroyHeart;
                break;
            case ItemTypeEnum.SlingShot: _temp = destroySlingShot;
                break;
            case ItemTypeEnum.Cake: _temp = destroyCake;
                break;
            case ItemTypeEnum.Meteor: _temp = destroyMeteor;
                break;
            case ItemTypeEnum.Lighting: _temp = destroyLighting;
                break;
            case ItemTypeEnum.BowlingBall: _temp = destroyBowlingBall;
                break;
            case ItemTypeEnum.FryingPan: _temp = destroyFryingPan;
                break;

            case ItemTypeEnum.None: Debug.LogError("No Type");
                break;
            default:
                break;
        }
        return _temp;
    }

    /// <summary>
    /// Heart returns heartResume rather than an attack field, while Apple and Carrot, listed in the
    /// destroy lookup, fall to the default and yield 0 here.
    /// </summary>
    public float GetAttackScoreByItemType(ItemTypeEnum _enum)
    {
        // Returns float, so fractional attack values pass through unchanged.
        float _temp = 0;
        switch (_enum)
        {
            case ItemTypeEnum.Heart: _temp = heartResume;
                break;
            case ItemTypeEnum.SlingShot: _temp = slingShotAttack;
                break;
            case ItemTypeEnum.Cake: _temp = cakeAttack;
                break;
            case ItemTypeEnum.Meteor: _temp = meteorAttack;
                break;
            case ItemTypeEnum.Lighting: _temp = lightingAttack;
                break;
            case ItemTypeEnum.BowlingBall: _temp = bowlingBallAttack;
                break;
            case ItemTypeEnum.FryingPan: _temp = fryingPanAttack;
                break;

            case ItemTypeEnum.None: Debug.LogError("No Type");
                break;
            default:
                break;
        }
        return _temp;
    }
}
