/// <summary>
/// Font set of one language; the parameterless form is the empty set used until a language is chosen.
/// </summary>
public class FontMaterial
{
    public LanguageCode language;

    public FontMaterial()
    {
    }

    public FontMaterial(LanguageCode code)
    {
        language = code;
    }
}
