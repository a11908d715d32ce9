// Stand-in for the native-plugins package (sharing sheet and game services). Plain: sign-in succeeds, reported
// scores and achievement progress are kept and printed when their views are shown, and callbacks are called.
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins.Internal;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }
    public enum eLeaderboardUserScope { GLOBAL }
    public enum eLeaderboardTimeScope { ALL_TIME }

    public class Score { }

    public class Leaderboard
    {
        public eLeaderboardUserScope UserScope;
    }

    public class ShareSheet
    {
        public string Text;
        internal bool screenShot;

        public void AttachScreenShot()
        {
            screenShot = true;
        }
    }

    public class LocalUser
    {
        public void Authenticate(Action<bool, string> onCompletion)
        {
            onCompletion(true, null);
        }

        public override string ToString()
        {
            return "LocalUser (signed in)";
        }
    }

    public class GameServices
    {
        public delegate void GameServiceViewClosed(string _error);

        public LocalUser LocalUser = new LocalUser();
        Dictionary<string, long> scores = new Dictionary<string, long>();
        Dictionary<string, double> progress = new Dictionary<string, double>();

        /// <summary>
        /// Always true in this stub. In the plugin this check depends on the device and its game
        /// service, so it can return false.
        /// </summary>
        public bool IsAvailable()
        {
            return true;
        }

        public Leaderboard CreateLeaderboardWithGlobalID(string globalID)
        {
            return new Leaderboard();
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            scores[globalID] = score;
            onCompletion(true, null);
        }

        public void ReportProgressWithGlobalID(string globalID, double percent, Action<bool, string> onCompletion)
        {
            progress[globalID] = percent;
            onCompletion(true, null);
        }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, GameServiceViewClosed onClosed)
        {
            Debug.Log("Leaderboard " + globalID + ": " + (scores.ContainsKey(globalID) ? scores[globalID].ToString() : "no score"));
            onClosed(null);
        }

        public void ShowAchievementsUI(GameServiceViewClosed onClosed)
        {
            foreach (KeyValuePair<string, double> achievement in progress)
            {
                Debug.Log("Achievement " + achievement.Key + ": " + achievement.Value + "%");
            }
            onClosed(null);
        }
    }

    public static class NPBinding
    {
        public static UI UI = new UI();
        public static Sharing Sharing = new Sharing();
        public static GameServices GameServices = new GameServices();
    }
}

namespace VoxelBusters.NativePlugins.Internal
{
    public class UI
    {
        /// <summary>
        /// Empty here. In the plugin this sets the point that an iPad popover, such as the share
        /// view, is anchored to, taken from the last touch.
        /// </summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class Sharing
    {
        public void ShowView(ShareSheet shareSheet, Action<eShareResult> onCompletion)
        {
            Debug.Log("Share view: " + shareSheet.Text + (shareSheet.screenShot ? " [screenshot]" : ""));
            onCompletion(eShareResult.CLOSED);
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string text)
        {
            return text ?? "null";
        }
    }
}

// Named only in a using line.
namespace VoxelBusters.DebugPRO
{
    static class DebugPRO { }
}
