/*
 * Shuffles lists of containers or tiles into new lists without changing the input lists. Each
 * element is paired with a random int from one shared generator, and the pairs are sorted by that
 * key. The elements are then read back out in sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class RandomizeListTool {

    /// <summary>
    /// Shared by both methods, so successive calls continue one random sequence.
    /// </summary>
    private static Random _random = new System.Random();
 
    public static List<TileContainerBase> RandomizeContainerList (List<TileContainerBase> containerList) {
        var newList = new List<KeyValuePair<int,TileContainerBase>>();
        
        foreach (TileContainerBase container in containerList) {
            newList.Add(new KeyValuePair<int, TileContainerBase>(_random.Next(), container));
        }
 
        // LINQ orderby is stable, so two elements that draw the same key keep their input order;
        // an empty input gives an empty list.
        var sortedList = (from item in newList orderby item.Key ascending select item).ToList();
        List<TileContainerBase> retContainer = new List<TileContainerBase>();

        foreach (KeyValuePair<int,TileContainerBase> element in sortedList) {
            retContainer.Add(element.Value);
        }
        return retContainer;
    }

    public static List<Tile> RandomizeTileList(List<Tile> tileList) {
        var newList = new List<KeyValuePair<int, Tile>>();

        foreach (Tile tile in tileList) {
            newList.Add(new KeyValuePair<int, Tile>(_random.Next(), tile));
        }

        var sortedList = (from item in newList orderby item.Key ascending select item).ToList();
        List<Tile> retTile = new List<Tile>();

        foreach (KeyValuePair<int, Tile> element in sortedList) {
            retTile.Add(element.Value);
        }
        return retTile;
    }

}
