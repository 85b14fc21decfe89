namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// The drawing-wide settings of wipeouts, kept in the root dictionary.
	/// </summary>
	public class DxfWipeoutVariables : DxfObject
	{
		/// <summary>
		/// Initializes the settings.
		/// </summary>
		public DxfWipeoutVariables()
		{
		}

		/// <summary>Returns "WIPEOUTVARIABLES".</summary>
		public override string ObjectType
		{
			get { return "WIPEOUTVARIABLES"; }
		}

		/// <summary>Returns "AcDbWipeoutVariables".</summary>
		public override string AcClass
		{
			get { return "AcDbWipeoutVariables"; }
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
			DxfWipeoutVariables clone = (DxfWipeoutVariables)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfWipeoutVariables();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

	}
}
