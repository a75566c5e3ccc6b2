namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the ad position used in a banner view.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// The ad is positioned at top-center.
        /// </summary>
        Top,

        /// <summary>
        /// The ad is positioned at bottom-center.
        /// </summary>
        Bottom,

        /// <summary>
        /// The ad is positioned at the top-left.
        /// </summary>
        TopLeft,

        /// <summary>
        /// The ad is positioned at the top-right.
        /// </summary>
        TopRight,

        /// <summary>
        /// The ad is positioned at the bottom-left.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// The ad is positioned at the bottom-right.
        /// </summary>
        BottomRight,

        /// <summary>
        /// The ad is centered both vertically and horizontally. (Only supported on Android)
        /// </summary>
        Center,
    }
}
