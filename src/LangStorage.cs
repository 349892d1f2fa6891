/*
 * Loads one flat JSON table of translations at startup and serves lookups through static members.
 * It picks Russian for Russian, Ukrainian or Belarusian system languages and English otherwise.
 * Translate requests made before Awake finishes are queued by callback and answered in one pass by
 * HandleTranslationQueue right after parsing; later requests are answered at once. A missing key
 * resolves to the key itself.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements.MiniJSON;


public class LangStorage : Singleton<LangStorage>
{
    public enum LocaleType
    {
        Russian = 0,
        English = 1
    }

    /// <summary>
    /// Stays Russian until Awake sets it from the system language.
    /// </summary>
    public static LocaleType Locale = LocaleType.Russian;

    static Dictionary<string, string> TranslateData = new Dictionary<string, string>();

    static bool _inited = false;
    static Dictionary<Action<string>, string> _translationQueue = new Dictionary<Action<string>, string>();

    public static bool IsRussia()
    {
        return (Locale == LocaleType.Russian);
    }

    void ParseData(string input)
    {
        // The input must be a JSON object at top level; each entry's value is cast to string.
        Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(input);

        foreach (KeyValuePair<string, object> item in json)
        {
            // The catch is per entry: a duplicate key or a non-string value is logged and skipped
            // without stopping the rest.
            try
            {
                TranslateData.Add(item.Key, (string)item.Value);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        SystemLanguage lang = Application.systemLanguage;

        // This is a Resources path without extension, ending as "Langs/ru" or "Langs/en".
        string path = "Langs/";

        switch (lang)
        {
            case SystemLanguage.Russian:
            case SystemLanguage.Ukrainian:
            case SystemLanguage.Belarusian:
            {
                path += "ru";
                Locale = LocaleType.Russian;
                break;
            }
            default:
            {
                path += "en";
                Locale = LocaleType.English;
                break;
            }
        }

        TextAsset json = Resources.Load(path) as TextAsset;

        // If the resource is missing, json is null and the failing access is logged here; lookups
        // then fall back to the keys.
        try {
            ParseData(json.text);
        }
        catch (Exception e) {
            Debug.LogException(e);
        }

        // The queue is flushed before _inited is set, so every early caller gets an answer; with
        // an empty table each receives its own key.
        HandleTranslationQueue();

        _inited = true;
    }

    /// <summary>
    /// The callback gets the translation, or the key when none exists; so does the return value once
    /// loaded (empty before). Before init, each callback can be queued only once, since the queue is keyed by it.
    /// </summary>
    public static string Translate(string key_, Action<string> call_)
    {
        if (_inited)
        {
            string val = string.Empty;
            if (!TranslateData.TryGetValue(key_, out val))
            {
                val = key_;
            }

            call_(val);
            return val;
        }
        else
        {
            _translationQueue.Add(call_, key_);
        }

        return string.Empty;
    }

    public static void HandleTranslationQueue()
    {
        // Answers each queued callback with its translation or its key, then empties the queue.
        foreach (KeyValuePair< Action<string>,string> keyval in _translationQueue)
        {
            string val = string.Empty;
            if (!TranslateData.TryGetValue(keyval.Value, out val))
            {
                val = keyval.Value;
            }

            keyval.Key(val);
        }
        _translationQueue.Clear();
    }
}
