namespace QUAVIRA.Cad.Model.Objects {
	/// <summary>
	/// A collection of TableStyle objects.
	/// </summary>
	public class DxfTableStyleCollection : ActiveKeyedDxfHandledObjectCollection<string, DxfTableStyle> {
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfTableStyleCollection() : base( new global::QUAVIRA.Cad.Base.CaseInsensitiveStringComparer() ) {
		}

		/// <summary>
		/// Gets the key for a TableStyle item, which is its name.
		/// </summary>
		/// <param name="item">The TableStyle item.</param>
		/// <returns>The TableStyle's name, used as the key.</returns>
		protected override string GetKeyForItem( DxfTableStyle item ) {
			// Items are keyed by name through a case-insensitive comparer, so two styles whose
			// names differ only in letter case share one key.
			return item.Name;
		}
	}
}
