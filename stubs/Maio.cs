// Stand-in for the maio video ad SDK: no network and no video. Once started it can show; showing
// prints the zone and at once reports the ad finished (not skipped) and closed.
using System;

public static class Maio
{
    public enum FailReason { Unknown }

    const string DefaultZone = "default";
    static bool started;

    public static event Action<string> OnClosedAd;
    public static event Action<string, FailReason> OnFailed;
    public static event Action<string, int, bool, string> OnFinishedAd;

    public static void SetAdTestMode(bool testMode) { }

    public static void Start(string mediaId) { started = true; }

    public static bool CanShow() { return started; }
    public static bool CanShow(string zoneId) { return started; }

    public static void Show() { Show(DefaultZone); }

    public static void Show(string zoneId)
    {
        Console.WriteLine("[Maio] video ad shown in zone " + zoneId);
        OnFinishedAd?.Invoke(zoneId, 0, false, "");
        OnClosedAd?.Invoke(zoneId);
    }
}
