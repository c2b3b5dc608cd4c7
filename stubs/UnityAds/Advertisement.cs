// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad "shows" for 3 frames, then reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>The placement last asked to show, for tests.</summary>
        public static string lastPlacement;
        public static bool isInitialized, isShowing;
        static int ticksLeft;
        static Action<ShowResult> pending;

        public static void Initialize(string gameId, bool testMode) => isInitialized = true;
        /// <summary>
        /// Every placement counts as ready as soon as Initialize has run, while Unity Ads reports
        /// each placement ready only once its ad has loaded.
        /// </summary>
        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions options)
        {
            lastPlacement = placementId;
            var callback = options?.resultCallback;
            if (!isInitialized || isShowing)
            {
                Debug.Log("Advertisement: show " + placementId + " failed");
                callback?.Invoke(ShowResult.Failed);
                return;
            }
            Debug.Log("Advertisement: show " + placementId);
            isShowing = true;
            pending = callback;
            ticksLeft = 3;
            Engine.Tick -= Step;
            Engine.Tick += Step;
        }

        static void Step()
        {
            if (--ticksLeft > 0) return;
            Engine.Tick -= Step;
            isShowing = false;
            var callback = pending;
            pending = null;
            callback?.Invoke(ShowResult.Finished);
        }
    }
}
