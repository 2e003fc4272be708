/*
 * Accumulates reward counts per item id. Calling AddReward(7, 2) twice yields {7: 4}. Rewards
 * returns the live dictionary, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskReward {
    private Dictionary<int, int> rewards; // <key, count>

    public Dictionary<int, int> Rewards {
        get {
            return rewards;
        }
    }

    public TaskReward() {
        rewards = new Dictionary<int, int>();
    }

    public void AddReward(int itemID, int count = 1) {
        if (rewards.ContainsKey(itemID)) {
            rewards[itemID] += count;
        }
        else {
            rewards.Add(itemID, count);
        }
    }
}
