using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// An action of a dynamic block about a base point: the base of the scale and rotate actions
	/// (the objects are those; the visitors and copies take them by their own type).
	/// </summary>
	public abstract partial class DxfBlockBasePointAction : DxfBlockAction
	{
		/// <summary>
		/// Gets or sets the base point.
		/// </summary>
		public Point3D BasePoint
		{
			get => basePoint_;
			set => basePoint_ = value;
		}

		/// <summary>
		/// Gets or sets the connections.
		/// </summary>
		public DxfConnectionPoint[] Connections
		{
			get => connections_;
			set => connections_ = value;
		}

		/// <summary>
		/// Gets or sets the independent flag.
		/// </summary>
		public bool IndependentFlag
		{
			get => independentFlag_;
			set => independentFlag_ = value;
		}

		/// <summary>
		/// Gets or sets the offset.
		/// </summary>
		public Point3D Offset
		{
			get => offset_;
			set => offset_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockBasePointAction other = (DxfBlockBasePointAction)from;
			basePoint_ = other.basePoint_;
			connections_ = other.connections_;
			independentFlag_ = other.independentFlag_;
			offset_ = other.offset_;
		}

		Point3D basePoint_;
		DxfConnectionPoint[] connections_;
		bool independentFlag_;
		Point3D offset_;
	}
}
