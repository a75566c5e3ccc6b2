namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An enum specifying the various native ad formats.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// The only native ad format defined here; its value is 0.
        /// </summary>
        CustomTemplate
    }
}
