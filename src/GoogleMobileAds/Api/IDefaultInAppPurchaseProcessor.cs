namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An interface that handles the logic of completing the in-app purchase and
    /// recording the transaction on a DefaultInAppPurchaseAd, which is the
    /// in-app purchase ad format on AdMob.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// This method will be called after a transaction through the regular
        /// in-app purchase system has completed. Implement this method to store
        /// your user's transaction receipt once the in-app purchase has finished
        /// successfully, and invoke FinishPurchase. This method will also
        /// automatically be called with missed transactions, even if the app has
        /// been killed or restarted outside of the game.
        /// </summary>
        /// <param name="result">The result of the regular in-app purchase
        /// transaction. Must call FinishPurchase to finish the purchase.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// This method will be called before an action is taken to start an
        /// in-app purchase from an ad that has an in-app purchase ad format.
        /// Return true to proceed with the transaction. Otherwise, return false
        /// to cancel the transaction. The InAppPurchaseResult object returned
        /// from the ProcessCompletedInAppPurchase method will have
        /// a resolution type of InvalidProduct. Lastly, if you return false,
        /// the button to start the transaction will not be clickable again
        /// until you record a resolution to the ad. See
        /// ICustomInAppPurchase.RecordResolution for more information.
        /// </summary>
        /// <param name="sku">The product SKU specified by the ad's in-app
        /// purchase metadata.</param>
        /// <returns><c>true</c>if is transaction is allowed; otherwise,
        /// <c>false</c>.</returns>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Returns the Android  public key associated with your Google Play account and
        /// game. This is used to verify the validity of the transaction receipt.
        /// If this is null or empty, the verification step will be skipped and
        /// ProcessCompletedInAppPurchase will be invoked immediately with a valid
        /// state.
        /// </summary>
        /// <value>The Android Public Key associated with the Google Play game.</value>
        string AndroidPublicKey { get; }
    }
}
