namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The drawing-wide settings of raster images, kept in the root dictionary.
	/// </summary>
	public class DxfRasterVariables : DxfObject
	{
		/// <summary>
		/// Initializes the settings.
		/// </summary>
		public DxfRasterVariables()
		{
		}

		/// <summary>Returns "RASTERVARIABLES".</summary>
		public override string ObjectType
		{
			get { return "RASTERVARIABLES"; }
		}

		/// <summary>Returns "AcDbRasterVariables".</summary>
		public override string AcClass
		{
			get { return "AcDbRasterVariables"; }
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
			DxfRasterVariables clone = (DxfRasterVariables)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfRasterVariables();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

	}
}
