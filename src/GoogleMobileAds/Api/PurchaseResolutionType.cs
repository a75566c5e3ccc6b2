namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies what the result was of the user's in-app purchase action.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// The in-app purchase failed to complete due to an error not detailed.
        /// </summary>
        Failure,

        /// <summary>
        /// The in-app purchase process completed successfully and the user is
        /// entitled to the purchase. The button is restored to its original color
        /// and enabled for clicks.
        /// </summary>
        Success,

        /// <summary>
        /// The in-app purchase process was cancelled likely by the user.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The product of the in-app purchase is either not recognized or invalid
        /// for their transaction. This does not apply to
        /// DefaultInAppPurchaseAd.
        /// </summary>
        InvalidProduct,
    }
}
