using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of block references.
	/// </summary>
	public abstract partial class DxfInsertBase : DxfEntity
	{
		/// <summary>
		/// Gets the attributes of this block reference.
		/// </summary>
		public DxfHandledObjectCollection<DxfAttribute> Attributes
		{
			get => attributes_;
		}

		/// <summary>
		/// The entity that ends the attributes that follow the reference in a file.
		/// </summary>
		public DxfSequenceEnd SeqEnd
		{
			get => seqEnd_;
			set => seqEnd_ = value;
		}

		/// <summary>
		/// Gets or sets the block.
		/// </summary>
		public DxfBlock Block
		{
			get => block_;
			set => block_ = value;
		}

		/// <summary>
		/// Gets or sets the insertion point.
		/// </summary>
		public Point3D InsertionPoint
		{
			get => insertionPoint_;
			set => insertionPoint_ = value;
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
		public Vector3D ScaleFactor
		{
			get => scaleFactor_;
			set => scaleFactor_ = value;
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
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfInsertBase other = (DxfInsertBase)from;
			block_ = other.block_;
			insertionPoint_ = other.insertionPoint_;
			rotation_ = other.rotation_;
			scaleFactor_ = other.scaleFactor_;
			zAxis_ = other.zAxis_;
		}

		DxfBlock block_;
		readonly DxfHandledObjectCollection<DxfAttribute> attributes_ = new DxfHandledObjectCollection<DxfAttribute>(null);
		Point3D insertionPoint_;
		double rotation_;
		Vector3D scaleFactor_ = new Vector3D( 1, 1, 1 );
		Vector3D zAxis_ = Vector3D.ZAxis;

		DxfSequenceEnd seqEnd_;
	}
}
