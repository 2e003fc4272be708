/*
 * Serializable record of one gift: its ID and how many are given.
 */
using UnityEngine;

[System.Serializable]
public class GiftData
{
    public int giftID;
    public int giftCount;
}
