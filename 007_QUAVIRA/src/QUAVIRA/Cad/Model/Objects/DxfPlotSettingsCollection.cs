namespace QUAVIRA.Cad.Model.Objects;

/// <summary>
/// Collection of plot settings.
/// </summary>
public class DxfPlotSettingsCollection : DxfDictionaryEntryCollection.TypedWrapper<DxfPlotSettings>
{
	/// <summary>
	/// Initializes a new instance of <see cref="DxfPlotSettingsCollection"/>.
	/// </summary>
	/// <param name="wrappedEntries"></param>
	public DxfPlotSettingsCollection( DxfDictionaryEntryCollection wrappedEntries )
		:
		base( wrappedEntries )
	{
	}
}
