// Stand-ins for the outside services, which are not rebuilt: the sign-in service behind Social (Google
// Play Games on the device) and the ad service that the scripts reach through AndroidJavaClass
// ("com.selrobex.KdTool"). Sign-in is refused unless a test turns it on (Social.accept); everything
// asked of them is kept in Engine.asked, so the host can print it and a test can read it.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static bool accept;      // whether the sign-in service lets the player in; only a test sets it
        public static LocalUser localUser = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.asked.Add("Social.ReportProgress " + achievementID);
            callback(localUser.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.asked.Add("Social.ReportScore " + score + " " + board);
            callback(localUser.authenticated);
        }

        public static void ShowAchievementsUI()
        {
            Engine.asked.Add("Social.ShowAchievementsUI");
        }

        internal static void Reset()
        {
            accept = false;
            localUser = new LocalUser();
        }
    }

    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Engine.asked.Add(className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated;

        public void Authenticate(Action<bool> callback)
        {
            Engine.asked.Add("Social.Authenticate " + (Social.accept ? "accepted" : "refused"));
            authenticated = Social.accept;
            callback(authenticated);
        }
    }
}
