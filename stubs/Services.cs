// Plain stand-ins, with no network, for the services the game calls: Unity's Social leaderboards,
// Unity Analytics, Unity Ads (UnityEngine.Advertisements), Google Mobile Ads (GoogleMobileAds.Api),
// Android's Java bridge (AndroidJavaClass, AndroidJavaObject), the Google Play Games binding types
// (Com.Google.Android.Gms) and the namespaces UnityEngine.Events and UnityEngine.SceneManagement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Leaderboards kept in memory: the highest score reported for each board.</summary>
    public static class Social
    {
        internal static readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // Keeps only the highest score for each board and always calls back with true; Unity's
            // Social hands the score to the active platform, whose callback can report false.
            boards[board] = Math.Max(score, boards.TryGetValue(board, out long best) ? best : 0);
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboards:" + string.Concat(boards.Select(b => $" {b.Key}={b.Value}")));
        }
    }

    /// <summary>An Android Java object: it keeps the calls made on it; startActivity writes its intent.</summary>
    public class AndroidJavaObject
    {
        readonly string className;
        readonly List<string> calls = new List<string>();

        /// <summary>
        /// The arguments are ignored, while a real AndroidJavaObject passes them to the Java
        /// constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (methodName == "startActivity") Console.WriteLine("startActivity: " + string.Join(", ", args.Select(Describe)));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            // Gives back this object cast to T, while the real class returns the Java method's
            // result.
            return (T)(object)this;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = new AndroidJavaObject(className);
            result.Record(methodName, args);
            return (T)(object)result;
        }

        public T GetStatic<T>(string fieldName)
        {
            // A string field yields its own qualified name, not the field's value that the real
            // class reads.
            if (typeof(T) == typeof(string)) return (T)(object)(className + "." + fieldName);
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }

        void Record(string methodName, object[] args) => calls.Add(methodName + "(" + string.Join(", ", args.Select(Describe)) + ")");

        static string Describe(object arg) => arg is AndroidJavaObject o ? o.ToString() : arg?.ToString();

        public override string ToString() => className + "[" + string.Join(" ", calls) + "]";
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics " + customEventName + ":" + string.Concat(eventData.Select(e => $" {e.Key}={e.Value}")));
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>Always ready; a video plays at once and finishes.</summary>
    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Advertisement: " + placementId + " played");
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    /// <summary>A banner that loads at once; Show, Hide and Destroy keep its state.</summary>
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public bool IsShown { get; private set; }
        public bool IsDestroyed { get; private set; }

        public void LoadAd(AdRequest request) => OnAdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() => IsShown = true;
        public void Hide() => IsShown = false;

        public void Destroy()
        {
            IsShown = false;
            IsDestroyed = true;
        }
    }

    /// <summary>An interstitial that loads at once; Show writes to the console, Destroy unloads it.</summary>
    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;
        public void Show() => Console.WriteLine("InterstitialAd: shown");
        public void Destroy() => loaded = false;
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class PendingResult<R> { }

    public class GoogleApiClient { }

    public class Status { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
