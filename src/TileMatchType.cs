global using TileMatchTypeEnum = TileMatchType;
global using MatchTypeEnum = TileMatchType;
global using MatchEnum = TileMatchType;

/// <summary>
/// Kind of match found by TileMatch. The code reads this one value under the names above; None
/// and Failed are the names the callers use for NoMatch, so every "no match" test agrees.
/// </summary>
public enum TileMatchType
{
    NoMatch,
    MatchThree,
    MatchFour,
    MatchL,
    MatchT,
    MatchFive,
    None = NoMatch,
    Failed = NoMatch
}
