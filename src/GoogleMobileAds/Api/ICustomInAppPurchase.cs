namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents an in-app purchase the user has clicked on. This is compatible
    /// with both Google Play in-app purchases and consumable items.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the unique string associated with the purchased product.
        /// </summary>
        string ProductId { get; }

        // When the button to purchase an item is pressed, your game should interpret
        // the customID metadata as the ID of the item that should be given to the
        // user.
        // The in-app purchase button is greyed out when it is pressed the first time
        // to reflect its unavailability if clicked a second time. Once you have
        // granted the user's entitlement to purchase, call the RecordResolution
        // method with PurchaseResolutionType.Success to restore the button to its
        // original color and state. This method should also be called with the
        // RedundantPurchase or InvalidProduct resolution types if they are detected.
        // Lastly, Failure and Cancelled are also available in case those scenarios
        // occur.

        /// <summary>
        /// Records the resolution of the in-app purchase to the ad, which helps the
        /// ad render correctly after the in-app purchase screens are dismissed.
        /// Calling this method also restores the ad to its fully operational state.
        /// </summary>
        /// <param name="resolution">Describes what action was taken based on the
        /// user's purchase request.</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
