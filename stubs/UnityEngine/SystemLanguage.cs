// Stand-in for UnityEngine.SystemLanguage: the languages the game names, with the engine's values
// (they are kept in PlayerPrefs "Language").
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        Russian = 30,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }
}
