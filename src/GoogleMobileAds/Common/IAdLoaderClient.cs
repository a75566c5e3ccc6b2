namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    // This specifies an AdLoaderClient that request ads without specification.
    internal interface IAdLoaderClient
    {
        /// <summary>
        /// LoadAd returns nothing; results arrive only through these two events.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads the ad using the provided ad request.
        void LoadAd(AdRequest request);
    }
}
