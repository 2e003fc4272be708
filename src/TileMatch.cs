using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board match scanner. From a cell it walks container to container by short Physics2D rays on the
/// TileContainer layer and reads each cell's tile through the container (a ray on the Tile layer),
/// collecting the same-colour run in each direction. A run of 3 is MatchThree, 4 MatchFour, 5 or
/// more MatchFive; a horizontal and a vertical run of 3 or more that share a tile make MatchT, or
/// MatchL when that tile ends both runs. It also answers whether a rainbow piece or two specials
/// can be swapped into a combo, for the dead-board check.
/// </summary>
public class TileMatch
{
    private int _cLayerMask;

    private static readonly Vector2[] _directions = { Vector2.up, Vector2.right, -Vector2.up, -Vector2.right };

    public TileMatch()
    {
        _cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
    }

    /// <summary>
    /// Match through the tile that was just moved into this container (a swap, or a tile changed in
    /// place). The moved tile is the one that becomes the special.
    /// </summary>
    public TileMatchResult MatchMove(TileContainerBase container)
    {
        TileMatchResult result = new TileMatchResult();
        result.manuallyMoved = true;
        Tile tile = GetMatchableTile(container, false);
        if (tile != null)
        {
            BuildMatch(container, tile, result, false);
        }
        return result;
    }

    /// <summary>
    /// Cascade scan over rows[start..end] (bottom row first), counting only resting tiles. It
    /// returns the first match found, or a result of Failed (the same value as NoMatch). The
    /// special is made at the crossing of a T or L, else in the middle of the longest run.
    /// </summary>
    public TileMatchResult MatchStill(List<ContainerRow> rows, int start, int end)
    {
        TileMatchResult result = new TileMatchResult();
        result.manuallyMoved = false;
        if (rows == null)
        {
            return result;
        }
        start = System.Math.Max(0, start);
        end = System.Math.Min(rows.Count - 1, end);
        for (int i = start; i <= end; i++)
        {
            foreach (TileContainerBase container in rows[i].rowContainers)
            {
                Tile tile = GetMatchableTile(container, true);
                if (tile != null && BuildMatch(container, tile, result, true))
                {
                    return result;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// True when the rainbow piece has a neighbour it can swap with (a coloured tile or another
    /// special). Its tilePotentialMatch then holds the piece and that neighbour, for the hint.
    /// </summary>
    public bool CheckFiveNormalMatch(Tile tile)
    {
        return CheckSwapPartner(tile, false);
    }

    /// <summary>
    /// True when this special has a special neighbour it can swap with into a combo. Its
    /// tilePotentialMatch then holds both pieces.
    /// </summary>
    public bool CheckTwoSpecialMatch(Tile tile)
    {
        if (!IsSpecial(tile))
        {
            return false;
        }
        return CheckSwapPartner(tile, true);
    }

    #region scan
    /// <summary>
    /// A tile that can take part in a line: in a filled, playable cell that is not an obstacle,
    /// with a colour, not greyed out by the evil eye and not being cleared. The container already
    /// leaves out spawners, sand, colour stars and items; spider webs are left out here. Caged
    /// tiles can match (clearing one breaks its cage). A cascade scan also needs the tile at rest.
    /// </summary>
    private Tile GetMatchableTile(TileContainerBase container, bool mustBeStill)
    {
        if (container == null || container.containerType != TileContainerTypeEnum.Normal
            || container.containerState == TileContainerStateEnum.Unfilled || container.isObstacle)
        {
            return null;
        }
        Tile tile = container.GetCurrentMatchableTile();
        if (tile == null || tile.currentTile == null || tile.tileType == TileTypeEnum.SpiderWeb
            || tile.tileElementType == TileElementEnum.None || tile.isBlocked
            || tile.currentTile.TestDestroyState())
        {
            return null;
        }
        if (mustBeStill && !tile.currentTile.TestStationaryState())
        {
            return null;
        }
        return tile;
    }

    /// <summary>
    /// The container right next to this one in a direction, by a 0.1 ray that starts 0.05 past the
    /// edge; null at a gap or the board edge.
    /// </summary>
    private TileContainerBase GetNeighbour(TileContainerBase container, Vector2 direction)
    {
        Vector2 size = container.GetContainerSize();
        if (size == Vector2.zero)
        {
            size = new Vector2(1.28f, 1.28f);
        }
        Vector3 pos = container.GetPosition();
        Vector2 origin = new Vector2(pos.x + direction.x * (size.x * 0.5f + 0.05f), pos.y + direction.y * (size.y * 0.5f + 0.05f));
        RaycastHit2D hit = Physics2D.Raycast(origin, direction, 0.1f, _cLayerMask);
        if (hit.collider == null)
        {
            return null;
        }
        TileContainerBase neighbour = hit.collider.GetComponent<TileContainerBase>();
        return neighbour != container ? neighbour : null;
    }

    /// <summary>
    /// Same-colour tiles following this cell in one direction, nearest first.
    /// </summary>
    private List<Tile> GetRun(TileContainerBase container, Tile tile, Vector2 direction, bool mustBeStill)
    {
        List<Tile> run = new List<Tile>();
        TileContainerBase current = container;
        while (true)
        {
            TileContainerBase next = GetNeighbour(current, direction);
            if (next == null)
            {
                break;
            }
            Tile other = GetMatchableTile(next, mustBeStill);
            if (other == null || other.tileElementType != tile.tileElementType || run.Contains(other) || other == tile)
            {
                break;
            }
            run.Add(other);
            current = next;
        }
        return run;
    }

    /// <summary>
    /// The whole line through the tile, left to right or bottom to top.
    /// </summary>
    private List<Tile> GetLine(TileContainerBase container, Tile tile, bool horizontal, bool mustBeStill)
    {
        List<Tile> line = GetRun(container, tile, horizontal ? -Vector2.right : -Vector2.up, mustBeStill);
        line.Reverse();
        line.Add(tile);
        line.AddRange(GetRun(container, tile, horizontal ? Vector2.right : Vector2.up, mustBeStill));
        return line;
    }

    /// <summary>
    /// The longest perpendicular line of 3 or more through any tile of the line, and that tile.
    /// </summary>
    private List<Tile> FindCrossLine(List<Tile> line, bool horizontal, bool mustBeStill, out Tile crossTile)
    {
        List<Tile> best = null;
        crossTile = null;
        foreach (Tile t in line)
        {
            TileContainerBase container = t.GetCurrentContainer();
            if (container == null)
            {
                continue;
            }
            List<Tile> cross = GetLine(container, t, horizontal, mustBeStill);
            if (cross.Count >= 3 && (best == null || cross.Count > best.Count))
            {
                best = cross;
                crossTile = t;
            }
        }
        return best;
    }

    /// <summary>
    /// Fills the result from the lines through the tile; false when there is no line of 3.
    /// </summary>
    private bool BuildMatch(TileContainerBase container, Tile tile, TileMatchResult result, bool mustBeStill)
    {
        List<Tile> horizontal = GetLine(container, tile, true, mustBeStill);
        List<Tile> vertical = GetLine(container, tile, false, mustBeStill);
        List<Tile> lineA = null;
        List<Tile> lineB = null;
        Tile crossTile = null;

        if (horizontal.Count >= 3 && vertical.Count >= 3)
        {
            lineA = horizontal;
            lineB = vertical;
            crossTile = tile;
        }
        else if (horizontal.Count >= 3)
        {
            lineA = horizontal;
            lineB = FindCrossLine(horizontal, false, mustBeStill, out crossTile);
        }
        else if (vertical.Count >= 3)
        {
            lineA = vertical;
            lineB = FindCrossLine(vertical, true, mustBeStill, out crossTile);
        }
        else
        {
            return false;
        }

        List<TileBehaviour> matched = new List<TileBehaviour>();
        foreach (Tile t in lineA)
        {
            matched.Add(t);
        }
        if (lineB != null)
        {
            foreach (Tile t in lineB)
            {
                if (!matched.Contains(t))
                {
                    matched.Add(t);
                }
            }
        }

        List<Tile> longest = (lineB != null && lineB.Count > lineA.Count) ? lineB : lineA;
        Tile convertTile;
        if (longest.Count >= 5)
        {
            result.matchType = TileMatchType.MatchFive;
            convertTile = longest[longest.Count / 2];
        }
        else if (lineB != null)
        {
            bool corner = IsLineEnd(lineA, crossTile) && IsLineEnd(lineB, crossTile);
            result.matchType = corner ? TileMatchType.MatchL : TileMatchType.MatchT;
            convertTile = crossTile;
        }
        else if (lineA.Count == 4)
        {
            result.matchType = TileMatchType.MatchFour;
            convertTile = lineA[lineA.Count / 2];
        }
        else
        {
            result.matchType = TileMatchType.MatchThree;
            convertTile = lineA[lineA.Count / 2];
        }
        if (result.manuallyMoved)
        {
            convertTile = tile;
        }

        result.matchedTiles = matched;
        result.convertTileIndex = matched.IndexOf(convertTile);
        return true;
    }

    private bool IsLineEnd(List<Tile> line, Tile tile)
    {
        return line[0] == tile || line[line.Count - 1] == tile;
    }
    #endregion

    #region swap partners
    private bool IsSpecial(Tile tile)
    {
        return tile.tileType == TileTypeEnum.MatchFive || tile.tileType == TileTypeEnum.MatchT
            || tile.tileType == TileTypeEnum.SpecialHorizon || tile.tileType == TileTypeEnum.SpecialVertical
            || tile.tileType == TileTypeEnum.Super;
    }

    /// <summary>
    /// The piece must be free to move (not caged, blocked or being cleared), and so must the
    /// partner in a neighbouring playable cell. A rainbow piece takes any coloured tile or special;
    /// a special (onlySpecial) takes only another special.
    /// </summary>
    private bool CheckSwapPartner(Tile tile, bool onlySpecial)
    {
        tile.tilePotentialMatch.Clear();
        if (tile.currentTile == null || tile.currentTile.TestDestroyState() || tile.isBlocked)
        {
            return false;
        }
        TileContainerBase container = tile.GetCurrentContainer();
        if (container == null || container.isCaged || container.isObstacle)
        {
            return false;
        }
        foreach (Vector2 direction in _directions)
        {
            TileContainerBase neighbour = GetNeighbour(container, direction);
            if (neighbour == null || neighbour.containerType != TileContainerTypeEnum.Normal
                || neighbour.isCaged || neighbour.isObstacle)
            {
                continue;
            }
            Tile other = neighbour.GetCurrentTileBesideSpawner();
            if (other == null || other == tile || other.currentTile == null || other.currentTile.TestDestroyState() || other.isBlocked)
            {
                continue;
            }
            bool partner = IsSpecial(other);
            if (!onlySpecial && !partner)
            {
                partner = other.tileElementType != TileElementEnum.None
                    && other.tileType != TileTypeEnum.Item && other.tileType != TileTypeEnum.SpiderWeb
                    && other.tileType != TileTypeEnum.QuickSand && other.tileType != TileTypeEnum.ColorStar
                    && other.tileType != TileTypeEnum.DoubleObstacle;
            }
            if (partner)
            {
                tile.tilePotentialMatch.Add(tile);
                tile.tilePotentialMatch.Add(other);
                return true;
            }
        }
        return false;
    }
    #endregion
}
