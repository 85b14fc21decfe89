namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Linked data object.
	/// </summary>
	public partial class DxfLinkedData : DxfObject
	{
		/// <summary>
		/// The object type name.
		/// </summary>
		public override string ObjectType => "LINKEDDATA";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbLinkedData";

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get => description_;
			set => description_ = value;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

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
			DxfLinkedData clone = (DxfLinkedData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLinkedData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfLinkedData other = (DxfLinkedData)from;
			description_ = other.description_;
			name_ = other.name_;
		}

		string description_;
		string name_;
	}
}
