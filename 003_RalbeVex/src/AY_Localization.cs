using UnityEngine;
using UnityEngine.UI;
using RalbeVex.Public;
#if UNITY_EDITOR
using UnityEditor;
#endif

public abstract class AY_Localization
{
    static string language = "en";
    public static string Language { get { return language; } set { language = value; } }
    static bool init = false;

    static string defaultKey = "Others";
    /// <summary>
    /// 初始化可选语言
    /// </summary>
    public static void InitLanguage()
    {
        init = true;
        AY_Data.AddResourceCategory(Language, "Data/" + Language);
    }

    public static string GetViewText(string key, string subKey, params string[] dyncStrings)
    {
        if (!init) InitLanguage();
        string str = GetViewText(key, subKey);
        return string.Format(str, dyncStrings);
    }

    // def is an object, so that one string argument after the keys is formatted by the overload
    // above; a default is passed by name, def: "...".
    public static string GetViewText(string mainKey, string subKey, object def = null)
    {
        if (!init) InitLanguage();
        string str = AY_Data.GetHierarchyString(language,def as string,new string[] { mainKey, subKey });
        if (string.IsNullOrEmpty(str)) str = AY_Data.GetHierarchyString(language, def as string, new string[] { defaultKey, subKey });
        if (string.IsNullOrEmpty(str))
        {
            if (def != null) return def as string;
            str = "Unknow{0}";
        }
        return str;
    }
    public static string GetText(string key, params string[] dyncStrings)
    {
        if (!init) InitLanguage();
        string str = GetText(key);
        return string.Format(str, dyncStrings);
    }
    // def is an object for the same reason as in GetViewText.
    public static string GetText(string key, object def = null)
    {
        if (!init) InitLanguage();
        string str = AY_Data.GetString(Language, key, def as string);
        if (string.IsNullOrEmpty(str)) str = "Unknow{0}";
        return str;
    }

    public static void ChangeLanguage(string language)
    {
        Language = language;
        AY_Data.AddResourceCategory(Language, "Data/" + Language);
        OnLanguageChanged();
    }

    private static void OnLanguageChanged()
    {

    }

}
