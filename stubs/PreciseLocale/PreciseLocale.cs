// Stand-in for the PreciseLocale plugin: the system language ("en") and locale id ("en_US") from LANG or the OS culture.
using System;
using System.Globalization;

public static class PreciseLocale
{
    public static string GetLanguageID()
    {
        foreach (var name in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value) || value == "C" || value == "POSIX" || value.StartsWith("C.")) continue;
            return value.Split('.', '@')[0].Replace('-', '_');
        }
        var culture = CultureInfo.CurrentUICulture;
        return string.IsNullOrEmpty(culture.Name) ? "en_US" : culture.Name.Replace('-', '_');
    }

    public static string GetLanguage() => GetLanguageID().Split('_')[0];
}
