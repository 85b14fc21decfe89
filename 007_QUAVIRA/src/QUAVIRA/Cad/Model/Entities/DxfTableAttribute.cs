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

		/// <summary>
		/// A copy of this attribute value; its definition is the clone of the definition when
		/// <paramref name="cloneContext"/> has cloned it already (with its block), else the same.
		/// </summary>
		public DxfTableAttribute Clone( CloneContext cloneContext )
		{
			DxfTableAttribute clone = new DxfTableAttribute();
			clone.value_ = value_;
			clone.attributeDefinition_ = attributeDefinition_;
			if ( attributeDefinition_ != null && cloneContext != null )
			{
				DxfAttributeDefinition definition = cloneContext.GetExistingClone( attributeDefinition_ ) as DxfAttributeDefinition;
				if ( definition != null )
					clone.attributeDefinition_ = definition;
			}
			return clone;
		}

		DxfAttributeDefinition attributeDefinition_;
		string value_;
	}
}
