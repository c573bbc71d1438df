/*
 * Loads the Localization asset once, on first use of Instance, into a key-to-text map in which a
 * later duplicate key overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Тексты по ключам из Resources/Localization; ключ без текста возвращается как есть.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager instance;
    public static LocalizationManager Instance => instance ??= new LocalizationManager();

    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    private LocalizationManager()
    {
        foreach (LocalizationItem item in Resources.Load<LocalizationData>("Localization").items)
            texts[item.key] = item.value;
    }

    public string GetLocalizedValue(string key)
    {
        // A null key skips the lookup, because Dictionary.TryGetValue would throw on it, and comes
        // back as null.
        return key != null && texts.TryGetValue(key, out string value) ? value : key;
    }
}

public class LocalizationData : ScriptableObject
{
    public List<LocalizationItem> items;
}

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
