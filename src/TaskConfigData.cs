/*
 * Holds the field set read by GameTask.Init and its subclasses. Which fields matter depends on
 * type: starsToArchive only for ArchiveStars, and the level and score fields for ScoreAtLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskConfigData {
    public int id;
    public TaskType type;
    public string name;
    public string description;
    public int acceptLevel;
    public int preTask;
    public int scoreAtCertainLevel;
    public int certainLevel;
    public int targetLevelToReach;
    public int starsToArchive;
    public List<int> rewards;

    public TaskConfigData() {
    }
}
