namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The groups of a drawing, keyed by name (ignoring case).
	/// </summary>
	public class DxfGroupCollection : ActiveKeyedDxfHandledObjectCollection<string, DxfGroup>
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public DxfGroupCollection()
			: base( new global::QUAVIRA.Cad.Base.CaseInsensitiveStringComparer() )
		{
		}

		/// <summary>
		/// Returns the name of the group.
		/// </summary>
		protected override string GetKeyForItem( DxfGroup item )
		{
			return item.Name;
		}
	}
}
