// Stand-in for Unity Ads (UnityEngine.Advertisements), the ad stand-in: once initialised an ad is always ready, and showing it finishes.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        static bool skipNext;

        /// <summary>For a test: the player skips the next ad.</summary>
        public static void TestSkipNextAd() { skipNext = true; }

        /// <summary>"Shows" the ad: resultCallback gets Finished on the next tick of the frame loop (Failed when not initialised, Skipped when a test said so).</summary>
        public static void Show(ShowOptions showOptions)
        {
            ShowResult result = !isInitialized ? ShowResult.Failed : skipNext ? ShowResult.Skipped : ShowResult.Finished;
            skipNext = false;
            if (showOptions == null || showOptions.resultCallback == null) return;
            Action<float, float> once = null;
            once = (deltaTime, unscaledDeltaTime) =>
            {
                Player.tweenUpdate -= once;
                showOptions.resultCallback(result);
            };
            Player.tweenUpdate += once;
        }
    }
}
