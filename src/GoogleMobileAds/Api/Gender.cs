namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender of a user.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// A gender with unknown or undefined value.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// A gender with the value of "male".
        /// </summary>
        Male = 1,

        /// <summary>
        /// A gender with the value of "female".
        /// </summary>
        Female = 2
    }
}
