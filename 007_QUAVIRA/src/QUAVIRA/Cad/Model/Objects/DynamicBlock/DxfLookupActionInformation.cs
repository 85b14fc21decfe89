namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// A column of a lookup action.
	/// </summary>
	public partial class DxfLookupActionInformation
	{
		/// <summary>
		/// Gets or sets the allow editing.
		/// </summary>
		public bool AllowEditing
		{
			get => allowEditing_;
			set => allowEditing_ = value;
		}

		/// <summary>
		/// Gets or sets the connection text.
		/// </summary>
		public string ConnectionText
		{
			get => connectionText_;
			set => connectionText_ = value;
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		public DxfEvalGraph.GraphNodeId Id
		{
			get => id_;
			set => id_ = value;
		}

		/// <summary>
		/// Gets or sets the property type.
		/// </summary>
		public bool PropertyType
		{
			get => propertyType_;
			set => propertyType_ = value;
		}

		/// <summary>
		/// Gets or sets the resource type.
		/// </summary>
		public int ResourceType
		{
			get => resourceType_;
			set => resourceType_ = value;
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		public int Type
		{
			get => type_;
			set => type_ = value;
		}

		/// <summary>
		/// Gets or sets the unmatched.
		/// </summary>
		public string Unmatched
		{
			get => unmatched_;
			set => unmatched_ = value;
		}

		bool allowEditing_;
		string connectionText_;
		DxfEvalGraph.GraphNodeId id_;
		bool propertyType_;
		int resourceType_;
		int type_;
		string unmatched_;
	}
}
