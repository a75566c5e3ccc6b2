namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the result of a regular in-app purchase transaction that
    /// specifically launched from an ad. Not compatible with
    /// CustomNativeTemplateAd.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the product identifier for the purchased product associated with
        /// the transaction.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Completes the purchase of the in-app purchase product.
        /// </summary>
        void FinishPurchase();
    }
}
