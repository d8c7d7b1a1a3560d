// Stand-in for the Google Play Games plug-in (a sign-in service, not rebuilt): it records what it is
// asked in Engine.asked; the sign-in itself is Social's stand-in.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public static void Activate()
        {
            Engine.asked.Add("PlayGamesPlatform.Activate");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Engine.asked.Add("PlayGamesPlatform.ShowLeaderboardUI " + leaderboardId);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // HomeMan imports this namespace; nothing in it is called.
    internal static class BasicApi
    {
    }
}
