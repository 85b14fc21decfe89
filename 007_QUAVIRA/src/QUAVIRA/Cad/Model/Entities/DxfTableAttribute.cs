namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// The value of an attribute of a block in a table cell.
	/// </summary>
	public partial class DxfTableAttribute
	{
		/// <summary>
		/// Gets or sets the attribute definition.
		/// </summary>
		public DxfAttributeDefinition AttributeDefinition
		{
			get => attributeDefinition_;
			set => attributeDefinition_ = value;
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public string Value
		{
			get => value_;
			set => value_ = value;
		}

		DxfAttributeDefinition attributeDefinition_;
		string value_;
	}
}
