using System;

namespace QUAVIRA.ComponentModel;

/// <summary>
/// Specifies the display name for a property, event, or public void method which takes no arguments.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class DisplayNameAttribute : Attribute
{
    string displayName;

    /// <summary>
    /// The name is stored unchecked and may be null; AttributeTargets.All lets it be placed on any
    /// element, not only properties, events and methods.
    /// </summary>
    public DisplayNameAttribute(string displayName)
    {
        this.displayName = displayName;
    }

    /// <summary>
    /// The display name for a property, event, or public void method that takes no arguments stored in this attribute.
    /// </summary>
    public string DisplayName
    {
        get { return displayName; }
    }
}
