namespace Storage.Windows.Ole
{
    /// <summary>
    /// A property of a property set section, as its section hands it out.
    /// </summary>
    internal interface IPropertyInfo
    {
    }
}
