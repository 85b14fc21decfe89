namespace QUAVIRA
{
    /// <summary>
    /// Enumberates the different license editions of our components.
    /// </summary>
    internal enum LicenseEdition : int
    {
        /// <summary>
        /// Zero means no edition is licensed; higher values are larger tiers.
        /// </summary>
        None = 0,
        Basic = 1,
        Standard = 2,
        Professional = 3
    }
}
