using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// User parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockUserParameter : DxfBlockSinglePointParameter
	{
		/// <summary>
		/// Gets or sets the unknown.
		/// </summary>
		public DxfXRecordValue Unknown
		{
			get => unknown_;
			set => unknown_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown int16.
		/// </summary>
		public short UnknownInt16
		{
			get => unknownInt16_;
			set => unknownInt16_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown string.
		/// </summary>
		public string UnknownString
		{
			get => unknownString_;
			set => unknownString_ = value;
		}

		/// <summary>
		/// Gets or sets the value type.
		/// </summary>
		public short ValueType
		{
			get => valueType_;
			set => valueType_ = value;
		}

		/// <summary>
		/// Gets or sets the variable.
		/// </summary>
		public DxfHandledObject Variable
		{
			get => variable_;
			set => variable_ = value;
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
			DxfBlockUserParameter clone = (DxfBlockUserParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockUserParameter();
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
			DxfBlockUserParameter other = (DxfBlockUserParameter)from;
			unknown_ = other.unknown_;
			unknownInt16_ = other.unknownInt16_;
			unknownString_ = other.unknownString_;
			valueType_ = other.valueType_;
			variable_ = other.variable_;
		}

		DxfXRecordValue unknown_;
		short unknownInt16_;
		string unknownString_;
		short valueType_;
		DxfHandledObject variable_;
	}
}
