namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A variable kept in the drawing's dictionary of variables: a text value under the name of
	/// its dictionary entry.
	/// </summary>
	public class DxfDictionaryVariable : DxfObject
	{
		private string value_;

		/// <summary>
		/// Initializes a variable without a value.
		/// </summary>
		public DxfDictionaryVariable()
		{
		}

		/// <summary>
		/// Initializes a variable with the value.
		/// </summary>
		public DxfDictionaryVariable( string value )
		{
			value_ = value;
		}

		/// <summary>
		/// Gets or sets the value (DXF group code 1).
		/// </summary>
		public string Value
		{
			get { return value_; }
			set { value_ = value; }
		}

		/// <summary>Returns "DICTIONARYVAR".</summary>
		public override string ObjectType
		{
			get { return "DICTIONARYVAR"; }
		}

		/// <summary>Returns "DictionaryVariables".</summary>
		public override string AcClass
		{
			get { return "DictionaryVariables"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this variable in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfDictionaryVariable clone = (DxfDictionaryVariable)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfDictionaryVariable();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the value of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			value_ = ( (DxfDictionaryVariable)from ).value_;
		}
	}
}
