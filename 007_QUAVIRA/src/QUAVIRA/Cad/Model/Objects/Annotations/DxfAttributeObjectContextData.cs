namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// Attribute annotation scale context data.
	/// </summary>
	public partial class DxfAttributeObjectContextData : DxfAnnotationScaleObjectContextData
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "ACDB_MTEXTATTRIBUTEOBJECTCONTEXTDATA_CLASS";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbMTextAttributeObjectContextData";

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfAttributeObjectContextData clone = (DxfAttributeObjectContextData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfAttributeObjectContextData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// The context data of the attribute's multiline text, for a multiline attribute.
		/// </summary>
		public DxfMTextObjectContextData Mtext
		{
			get => mtext_;
			set => mtext_ = value;
		}

		DxfMTextObjectContextData mtext_;
	}
}
