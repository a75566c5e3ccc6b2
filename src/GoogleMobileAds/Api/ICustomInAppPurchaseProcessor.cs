namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An interface that will handle the in-app purchase button click if the
    /// customID metadata for the in-appl purchase button on a CustomNativeTemplateAd
    /// is set to the non-empty result of calling
    /// CustomNativeEventArgs.GetCustomClickAction(), which is a delegate method.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// This method will be called when the in-app purchase button is clicked.
        /// Implement this method to handle the logic when the user intends to start
        /// an in-app purchase.
        /// </summary>
        /// <param name="purchase">The in-app purchase that the user wants to
        /// complete.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
