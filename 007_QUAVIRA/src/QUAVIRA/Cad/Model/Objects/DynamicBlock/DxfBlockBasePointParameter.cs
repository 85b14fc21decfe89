using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// BasePoint parameter of a dynamic block.
	/// </summary>
	public partial class DxfBlockBasePointParameter : DxfBlockSinglePointParameter
	{
		/// <summary>
		/// Gets or sets the base point1.
		/// </summary>
		public Point3D BasePoint1
		{
			get => basePoint1_;
			set => basePoint1_ = value;
		}

		/// <summary>
		/// Gets or sets the base point2.
		/// </summary>
		public Point3D BasePoint2
		{
			get => basePoint2_;
			set => basePoint2_ = value;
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
			DxfBlockBasePointParameter clone = (DxfBlockBasePointParameter)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockBasePointParameter();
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
			DxfBlockBasePointParameter other = (DxfBlockBasePointParameter)from;
			basePoint1_ = other.basePoint1_;
			basePoint2_ = other.basePoint2_;
		}

		Point3D basePoint1_;
		Point3D basePoint2_;
	}
}
