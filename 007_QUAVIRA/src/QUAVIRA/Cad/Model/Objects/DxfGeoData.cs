namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The geographic location of a drawing, kept in the extension dictionary of the model space
	/// block.
	/// </summary>
	public class DxfGeoData : DxfObject
	{
		/// <summary>
		/// Initializes the location data.
		/// </summary>
		public DxfGeoData()
		{
		}

		/// <summary>Returns "GEODATA".</summary>
		public override string ObjectType
		{
			get { return "GEODATA"; }
		}

		/// <summary>Returns "AcDbGeoData".</summary>
		public override string AcClass
		{
			get { return "AcDbGeoData"; }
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
			DxfGeoData clone = (DxfGeoData)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfGeoData();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

	}
}
