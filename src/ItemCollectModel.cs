/// <summary>
/// A count of one item type: a collect goal, a drop setting or what has been cleared so far.
/// </summary>
[System.Serializable]
public class ItemCollectModel
{
    public ItemTypeEnum itemType;
    public int itemCount;
}
