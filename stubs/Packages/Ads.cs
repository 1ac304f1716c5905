// Stand-in for Unity Ads (UnityEngine.Advertisements and UnityEngine.Monetization, no ad service): ready once initialised, shown ads recorded and printed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool testMode { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Advertisement.testMode = testMode;
        }

        public static bool IsReady(string placementId)
        {
            // Every placement is ready once Initialize has run, whatever its id; real Unity Ads
            // reports ready only when an ad for that placement has loaded.
            return isInitialized;
        }

        /// <summary>Host side: not initialised, nothing shown.</summary>
        public static void Reset()
        {
            isInitialized = false;
            testMode = false;
            Banner.Shown.Clear();
        }

        public static class Banner
        {
            /// <summary>Host-readable: the placement of every banner shown.</summary>
            public static readonly List<string> Shown = new List<string>();

            public static void Show(string placementId)
            {
                string label = "banner " + placementId;
                if (!isInitialized)
                {
                    Debug.Log("[ads] " + label + " not shown: not initialised");
                    return;
                }
                Shown.Add(placementId);
                Debug.Log("[ads] " + label + " shown");
            }
        }
    }
}

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public class PlacementContent
    {
        public readonly string placementId;

        internal PlacementContent(string placementId)
        {
            this.placementId = placementId;
        }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId)
        {
        }

        public void Show()
        {
            Show(null);
        }

        /// <summary>Plays the video to its end at once and reports Finished.</summary>
        public void Show(Action<ShowResult> finished)
        {
            Monetization.Shown.Add(placementId);
            Debug.Log("[ads] video " + placementId + " shown");
            // Reports Finished at once in this stub, while real Unity Ads reports only after the
            // video closes, and the result may be Skipped or Failed.
            finished?.Invoke(ShowResult.Finished);
        }
    }

    public static class Monetization
    {
        /// <summary>Host-readable: the placement of every video shown.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool isInitialized { get; private set; }
        public static bool testMode { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Monetization.testMode = testMode;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return isInitialized ? new ShowAdPlacementContent(placementId) : null;
        }

        /// <summary>Host side: not initialised, nothing shown.</summary>
        public static void Reset()
        {
            isInitialized = false;
            testMode = false;
            Shown.Clear();
        }
    }
}
