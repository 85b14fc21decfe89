using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// BasePoint action of a dynamic block.
	/// </summary>
	public partial class DxfBlockBasePointAction : DxfBlockAction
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
			DxfBlockBasePointAction clone = (DxfBlockBasePointAction)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockBasePointAction();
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
