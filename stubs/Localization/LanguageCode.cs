// Stand-in for the M2H localization package: LanguageCode (the languages the game switches between).
public enum LanguageCode
{
    EN,
    ZH
}
