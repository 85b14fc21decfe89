namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A multileader style. Multileader styles stand in the multileader style dictionary of the
	/// drawing under their names.
	/// </summary>
	public class DxfMLeaderStyle : DxfObject, INamedObject
	{
		private string name_;

		/// <summary>
		/// Initializes a multileader style without a name.
		/// </summary>
		public DxfMLeaderStyle()
		{
		}

		/// <summary>
		/// Gets or sets the name, the object's key in its dictionary.
		/// </summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>Returns "MLEADERSTYLE".</summary>
		public override string ObjectType
		{
			get { return "MLEADERSTYLE"; }
		}

		/// <summary>Returns "AcDbMLeaderStyle".</summary>
		public override string AcClass
		{
			get { return "AcDbMLeaderStyle"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this object in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfMLeaderStyle clone = (DxfMLeaderStyle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMLeaderStyle();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfMLeaderStyle source = (DxfMLeaderStyle)from;
			name_ = source.name_;
		}
	}
}
