using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Shape entity: a shape of a shape file.
	/// </summary>
	public partial class DxfShape : DxfEntity
	{
		/// <summary>
		/// Gets or sets the insertion point.
		/// </summary>
		public Point3D InsertionPoint
		{
			get => insertionPoint_;
			set => insertionPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get => name_;
			set => name_ = value;
		}

		/// <summary>
		/// Gets or sets the oblique angle.
		/// </summary>
		public double ObliqueAngle
		{
			get => obliqueAngle_;
			set => obliqueAngle_ = value;
		}

		/// <summary>
		/// Gets or sets the relative x scale factor.
		/// </summary>
		public double RelativeXScaleFactor
		{
			get => relativeXScaleFactor_;
			set => relativeXScaleFactor_ = value;
		}

		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		public double Rotation
		{
			get => rotation_;
			set => rotation_ = value;
		}

		/// <summary>
		/// Gets or sets the scale factor.
		/// </summary>
		public double ScaleFactor
		{
			get => scaleFactor_;
			set => scaleFactor_ = value;
		}

		/// <summary>
		/// Gets or sets the shape index.
		/// </summary>
		public ushort? ShapeIndex
		{
			get => shapeIndex_;
			set => shapeIndex_ = value;
		}

		/// <summary>
		/// Gets or sets the text style.
		/// </summary>
		public DxfTextStyle TextStyle
		{
			get => textStyle_;
			set => textStyle_ = value;
		}

		/// <summary>
		/// Gets or sets the thickness.
		/// </summary>
		public double Thickness
		{
			get => thickness_;
			set => thickness_ = value;
		}

		/// <summary>
		/// Gets or sets the z axis.
		/// </summary>
		public Vector3D ZAxis
		{
			get => zAxis_;
			set => zAxis_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "SHAPE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbShape";

		/// <summary>
		/// Lets <paramref name="visitor"/> visit this entity.
		/// </summary>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this entity.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfShape clone = (DxfShape)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfShape();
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
			DxfShape other = (DxfShape)from;
			insertionPoint_ = other.insertionPoint_;
			name_ = other.name_;
			obliqueAngle_ = other.obliqueAngle_;
			relativeXScaleFactor_ = other.relativeXScaleFactor_;
			rotation_ = other.rotation_;
			scaleFactor_ = other.scaleFactor_;
			shapeIndex_ = other.shapeIndex_;
			textStyle_ = other.textStyle_;
			thickness_ = other.thickness_;
			zAxis_ = other.zAxis_;
		}

		Point3D insertionPoint_;
		string name_;
		double obliqueAngle_;
		double relativeXScaleFactor_;
		double rotation_;
		double scaleFactor_;
		ushort? shapeIndex_;
		DxfTextStyle textStyle_;
		double thickness_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
