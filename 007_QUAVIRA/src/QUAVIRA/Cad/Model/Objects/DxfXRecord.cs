using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// An xrecord: a list of values, each with its DXF group code, that applications keep in a
	/// dictionary.
	/// </summary>
	public class DxfXRecord : DxfObject
	{
		private readonly ValueCollection values_ = new ValueCollection();
		private DuplicateRecordCloningFlag duplicateRecordCloningFlag_ = DuplicateRecordCloningFlag.KeepExisting;

		/// <summary>
		/// Gets the values, in their order.
		/// </summary>
		public ValueCollection Values
		{
			get { return values_; }
		}

		/// <summary>
		/// Gets or sets what happens to the record when its name is taken as records are copied
		/// (DXF group code 280).
		/// </summary>
		public DuplicateRecordCloningFlag DuplicateRecordCloningFlag
		{
			get { return duplicateRecordCloningFlag_; }
			set { duplicateRecordCloningFlag_ = value; }
		}

		/// <summary>Returns "XRECORD".</summary>
		public override string ObjectType
		{
			get { return "XRECORD"; }
		}

		/// <summary>Returns "AcDbXrecord".</summary>
		public override string AcClass
		{
			get { return "AcDbXrecord"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this xrecord in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfXRecord clone = (DxfXRecord)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfXRecord();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the values of <paramref name="from"/>; handled objects among them are resolved
		/// in the target model.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfXRecord xrecord = (DxfXRecord)from;
			duplicateRecordCloningFlag_ = xrecord.duplicateRecordCloningFlag_;
			values_.Clear();
			foreach ( DxfXRecordValue value in xrecord.values_ )
				values_.Add( value.Clone( cloneContext ) );
		}

		/// <summary>
		/// The values of an xrecord.
		/// </summary>
		public class ValueCollection : List<DxfXRecordValue>
		{
			/// <summary>
			/// Adds a value with its group code.
			/// </summary>
			public void Add( short code, object value )
			{
				Add( new DxfXRecordValue( code, value ) );
			}

			/// <summary>
			/// Adds a colour: its index under the code, then under the code plus 358 its RGB value,
			/// or -16777216 ("no RGB colour") when <paramref name="asRgb"/> is false or the colour
			/// has no RGB value.
			/// </summary>
			public void Add( short code, Color color, bool asRgb )
			{
				Add( code, DxfIndexedColorSet.GetColorIndex( color ) );
				bool hasRgb = asRgb && color.ColorType == ColorType.ByColor;
				Add( (short)( code + 358 ), hasRgb ? color.Rgb : -16777216 );
			}
		}
	}
}
