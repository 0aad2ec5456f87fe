// Stand-in for the Unity engine's ad service: an ad is always loaded and always watched to its end.
using System;

namespace UnityEngine.Advertisements;

public enum ShowResult
{
    Failed,
    Skipped,
    Finished
}

public class ShowOptions
{
    public Action<ShowResult> resultCallback { get; set; }
}

public static class Advertisement
{
    public static bool IsReady(string placementId) => true;

    public static void Show(string placementId, ShowOptions options) => options.resultCallback(ShowResult.Finished);
}
