/*
 * Loads the key=text table on the first lookup and returns NULL_TEXT for any key not in it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read once from the key=text table in Resources/Language.
/// </summary>
public class Language
{
    public static string NULL_TEXT = "NULL_TEXT";

    private static Dictionary<string, string> texts;

    public static string GetText(string key)
    {
        if (texts == null)
            Load();

        string text;
        return texts.TryGetValue(key, out text) ? text : NULL_TEXT;
    }

    private static void Load()
    {
        texts = new Dictionary<string, string>();

        TextAsset table = Resources.Load<TextAsset>("Language");
        foreach (string line in table.text.Split('\n'))
        {
            // Splits at the first '=', so "a=b=c" maps "a" to "b=c". Lines without '=' or starting
            // with it are skipped, and a later duplicate key overwrites an earlier one. Trim also
            // strips a trailing '\r'.
            int split = line.IndexOf('=');
            if (split > 0)
                texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
        }
    }
}
