namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A dictionary with a default object, returned for names it does not hold (the plot style
	/// name dictionary has one).
	/// </summary>
	public class DxfDictionaryWithDefault : DxfDictionary
	{
		private DxfObjectReference defaultEntryRef_ = DxfObjectReference.Null;

		/// <summary>
		/// Gets or sets the default object (DXF group code 340).
		/// </summary>
		public DxfObject DefaultEntry
		{
			get { return (DxfObject)defaultEntryRef_.Value; }
			set { defaultEntryRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Returns "ACDBDICTIONARYWDFLT".</summary>
		public override string ObjectType
		{
			get { return "ACDBDICTIONARYWDFLT"; }
		}

		/// <summary>Returns "AcDbDictionaryWithDefault".</summary>
		public override string AcClass
		{
			get { return "AcDbDictionaryWithDefault"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this dictionary in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfDictionaryWithDefault clone = (DxfDictionaryWithDefault)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfDictionaryWithDefault();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the entries and the default object of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DefaultEntry = (DxfObject)cloneContext.CloneReference( ( (DxfDictionaryWithDefault)from ).DefaultEntry );
		}
	}
}
