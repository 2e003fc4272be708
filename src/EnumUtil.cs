using System;

/// <summary>
/// Parses an enum value from its name, e.g. a config entry; an unknown name throws, and callers fall back.
/// </summary>
public class EnumUtil
{
    private EnumUtil() { }

    public static T ParseEnum<T>(object value)
    {
        return (T)Enum.Parse(typeof(T), value.ToString());
    }
}
