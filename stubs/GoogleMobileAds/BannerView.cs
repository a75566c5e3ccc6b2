// Stand-in for the Google Mobile Ads SDK's banner API (GoogleMobileAds.Api): no network and nothing
// drawn. A banner loads at once when asked and prints when it is shown or hidden.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        readonly string name;
        AdSize(string name) { this.name = name; }

        public static readonly AdSize MediumRectangle = new AdSize("MediumRectangle");
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        public override string ToString() { return name; }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class BannerView
    {
        readonly AdSize size;
        readonly AdPosition position;
        bool shown = true;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            // Fires OnAdLoaded at once inside the call and never fires OnAdFailedToLoad. The real
            // SDK loads over the network and raises one of them later.
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() { SetShown(true); }
        public void Hide() { SetShown(false); }

        void SetShown(bool value)
        {
            if (shown != value)
                Console.WriteLine("[Ads] " + size + " banner (" + position + ") " + (value ? "shown" : "hidden"));
            shown = value;
        }
    }
}
