// Stand-in for UnityEngine.Application: a desktop player (isMobilePlatform false).
// persistentDataPath comes from PERSISTENT_DATA_PATH (default ~/.local/share/PocketHeroesArena);
// systemLanguage from the process's UI culture; OpenURL and Quit are logged.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android, WindowsEditor, OSXEditor, LinuxEditor }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "PocketHeroesArena");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "ko": return SystemLanguage.Korean;
                    case "ja": return SystemLanguage.Japanese;
                    case "ru": return SystemLanguage.Russian;
                    case "en": return SystemLanguage.English;
                    case "zh":
                        return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK")
                            ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// The platform is fixed here, so code that branches on it always takes the desktop Linux
        /// path; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>The player's version (the Player may set it).</summary>
        public static string version { get; set; } = "1.0.0";
        public static string productName { get { return "Pocket Heroes Arena"; } }
        public static int targetFrameRate { get; set; } = 60;

        /// <summary>The last URL that OpenURL was asked to open.</summary>
        public static string LastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        public static event Action quitting;
        public static bool IsQuitRequested { get; private set; }

        /// <summary>
        /// Unlike Unity's Quit, which ends the player, this only raises the flag, saves
        /// PlayerPrefs, logs and fires quitting, and the process keeps running.
        /// </summary>
        public static void Quit()
        {
            IsQuitRequested = true;
            PlayerPrefs.Save();
            Debug.Log("Application.Quit");
            if (quitting != null)
                quitting();
        }

        internal static void ResetQuit() { IsQuitRequested = false; LastOpenedURL = null; }
    }
}
