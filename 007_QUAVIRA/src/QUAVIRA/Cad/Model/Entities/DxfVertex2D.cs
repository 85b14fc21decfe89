using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// 2D polyline vertex.
	/// </summary>
	public partial class DxfVertex2D : DxfEntity, IVertex2D
	{
		/// <summary>
		/// Gets or sets the bulge.
		/// </summary>
		public double Bulge
		{
			get => bulge_;
			set => bulge_ = value;
		}

		/// <summary>
		/// Gets or sets the end width.
		/// </summary>
		public double EndWidth
		{
			get => endWidth_;
			set => endWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		public VertexFlags Flags
		{
			get => flags_;
			set => flags_ = value;
		}

		/// <summary>
		/// Gets or sets the has tangent.
		/// </summary>
		public bool HasTangent
		{
			get => hasTangent_;
			set => hasTangent_ = value;
		}

		/// <summary>
		/// Gets or sets the internal flags.
		/// </summary>
		public VertexFlags InternalFlags
		{
			get => internalFlags_;
			set => internalFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the is spline control point.
		/// </summary>
		public bool IsSplineControlPoint
		{
			get => isSplineControlPoint_;
			set => isSplineControlPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public Point2D Position
		{
			get => position_;
			set => position_ = value;
		}

		/// <summary>
		/// Gets or sets the start width.
		/// </summary>
		public double StartWidth
		{
			get => startWidth_;
			set => startWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the tangent direction.
		/// </summary>
		public double TangentDirection
		{
			get => tangentDirection_;
			set => tangentDirection_ = value;
		}

		/// <summary>
		/// Gets or sets the vertex id.
		/// </summary>
		public int VertexId
		{
			get => vertexId_;
			set => vertexId_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "VERTEX";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDb2dVertex";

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
			DxfVertex2D clone = (DxfVertex2D)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfVertex2D();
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
			DxfVertex2D other = (DxfVertex2D)from;
			bulge_ = other.bulge_;
			endWidth_ = other.endWidth_;
			flags_ = other.flags_;
			hasTangent_ = other.hasTangent_;
			internalFlags_ = other.internalFlags_;
			isSplineControlPoint_ = other.isSplineControlPoint_;
			position_ = other.position_;
			startWidth_ = other.startWidth_;
			tangentDirection_ = other.tangentDirection_;
			vertexId_ = other.vertexId_;
		}

		double bulge_;
		double endWidth_;
		VertexFlags flags_;
		bool hasTangent_;
		VertexFlags internalFlags_;
		bool isSplineControlPoint_;
		Point2D position_;
		double startWidth_;
		double tangentDirection_;
		int vertexId_;
	}
}
