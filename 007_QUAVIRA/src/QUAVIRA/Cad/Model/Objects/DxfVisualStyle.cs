namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A visual style, the way views and viewports that refer to it shade their entities. Visual
	/// styles stand in the visual style dictionary of the drawing.
	/// </summary>
	public class DxfVisualStyle : DxfObject
	{
		/// <summary>
		/// Initializes a visual style.
		/// </summary>
		public DxfVisualStyle()
		{
		}

		/// <summary>Returns "VISUALSTYLE".</summary>
		public override string ObjectType
		{
			get { return "VISUALSTYLE"; }
		}

		/// <summary>Returns "AcDbVisualStyle".</summary>
		public override string AcClass
		{
			get { return "AcDbVisualStyle"; }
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
			DxfVisualStyle clone = (DxfVisualStyle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfVisualStyle();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

	}
}
