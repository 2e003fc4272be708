/// <summary>
/// Attach point kinds; there is no None member, so the default is Master (0).
/// </summary>
public enum CharacterAttachPointType
{
    Master,
    Head,
    Body,
    LeftEye,
    RightEye,
    Mouth
}
