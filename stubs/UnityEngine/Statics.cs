// Stand-in for Unity's static services (PlayerPrefs, Input, Application, Screen, SystemInfo, WWW, Debug,
// SceneManager, Analytics): plain values kept for the process; what leaves the app (URLs, quitting,
// analytics) is recorded in Engine.asked for the host to show.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> prefs = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            return prefs.TryGetValue(key, out int v) ? v : 0;
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.key == key;
        }
    }

    public enum SystemLanguage
    {
        English,
        Turkish
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static SystemLanguage systemLanguage;

        public static void Quit()
        {
            Engine.asked.Add("Application.Quit");
        }

        public static void OpenURL(string url)
        {
            Engine.asked.Add("Application.OpenURL " + url);
        }

        // The language of this machine's user interface.
        internal static void Reset()
        {
            systemLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "tr" ? SystemLanguage.Turkish : SystemLanguage.English;
        }
    }

    public static class Screen
    {
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return System.Environment.MachineName; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public class WWW
    {
        // Form encoding: a space becomes '+'.
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.logged.Add(message + "");
        }

        public static void LogError(object message)
        {
            Engine.logged.Add(message + "");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // As in Unity, the load waits for the frame to end: it happens as the next frame starts.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.nextScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName };
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Engine.asked.Add("Analytics.CustomEvent " + customEventName);
        }
    }
}
