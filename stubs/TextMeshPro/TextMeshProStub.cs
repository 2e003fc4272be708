// Stand-in for the TextMeshPro plugin: its text object (the string and the line width it wraps at).
/// <summary>
/// The text object a TextMeshProController drives: its string and the line width it wraps at.
/// </summary>
[System.Serializable]
public class TextMeshProStub
{
    public string text = string.Empty;
    public float lineLength;
}
