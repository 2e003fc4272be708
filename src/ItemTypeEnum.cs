/// <summary>
/// Things counted on the board for collect goals and battle gauges. TileFire to TileWater (1 to 6)
/// are what a cleared tile of that colour counts as, in TileElementEnum order; FryingPan to
/// BowlingBall are falling item pieces. Level data stores these as ints.
/// </summary>
public enum ItemTypeEnum
{
    None,
    TileFire,
    TileFlower,
    TileMashroom,
    TileSun,
    TileTree,
    TileWater,
    FryingPan,
    Cake,
    Apple,
    Carrot,
    Heart,
    SlingShot,
    Meteor,
    Lighting,
    BowlingBall,
    Ice,
    Stone,
    SpiderWeb,
    MatchSpecial,
    MatchT,
    MatchFive,
    MatchSpecialAndT,
    MatchSpecialAndFive,
    MatchTAndFive,
    MatchTwoT,
    MatchTwoFive,
    _None_
}
