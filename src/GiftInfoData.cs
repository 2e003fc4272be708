/*
 * Serializable entry with day, login and status numbers, plus one gift.
 */
using UnityEngine;

[System.Serializable]
public class GiftInfoData
{
    public int day;
    public int login;
    public int status;
    public GiftData giftData = new GiftData();
}
