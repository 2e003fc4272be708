/// <summary>
/// A probability interval of the sorted spawn table (ConditionConfig.sortedRange).
/// </summary>
[System.Serializable]
public class Range
{
}
