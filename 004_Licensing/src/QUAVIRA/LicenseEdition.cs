namespace QUAVIRA
{
    /// <summary>
    /// Defines different editions available.
    /// </summary>
    internal enum LicenseEdition
    {
        /// <summary>
        /// Not licensed.
        /// </summary>
        None,
        /// <summary>
        /// Basic edition.
        /// </summary>
        Basic,
        /// <summary>
        /// Standard edition.
        /// </summary>
        Standard,
        /// <summary>
        /// Professional edition.
        /// </summary>
        Professional
    }
}
