namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// An object that stands for something by its place in a dictionary only: the plot style
	/// names of a drawing with named plot styles are place holders under those names.
	/// </summary>
	public class DxfPlaceHolder : DxfObject
	{
		/// <summary>
		/// Initializes a place holder.
		/// </summary>
		public DxfPlaceHolder()
		{
		}

		/// <summary>Returns "ACDBPLACEHOLDER".</summary>
		public override string ObjectType
		{
			get { return "ACDBPLACEHOLDER"; }
		}

		/// <summary>Returns "AcDbPlaceHolder".</summary>
		public override string AcClass
		{
			get { return "AcDbPlaceHolder"; }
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
			DxfPlaceHolder clone = (DxfPlaceHolder)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfPlaceHolder();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

	}
}
