using System.Collections.Generic;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Leader entity.
	/// </summary>
	public partial class DxfLeader : DxfEntity
	{
		/// <summary>
		/// Gets or sets the arrow head enabled.
		/// </summary>
		public bool ArrowHeadEnabled
		{
			get => arrowHeadEnabled_;
			set => arrowHeadEnabled_ = value;
		}

		/// <summary>
		/// Gets or sets the associated annotation.
		/// </summary>
		public DxfEntity AssociatedAnnotation
		{
			get => associatedAnnotation_;
			set => associatedAnnotation_ = value;
		}

		/// <summary>
		/// Gets or sets the by block color.
		/// </summary>
		public Color ByBlockColor
		{
			get => byBlockColor_;
			set => byBlockColor_ = value;
		}

		/// <summary>
		/// Gets or sets the creation type.
		/// </summary>
		public LeaderCreationType CreationType
		{
			get => creationType_;
			set => creationType_ = value;
		}

		/// <summary>
		/// Gets or sets the dimension style.
		/// </summary>
		public DxfDimensionStyle DimensionStyle
		{
			get => dimensionStyle_;
			set => dimensionStyle_ = value;
		}

		/// <summary>
		/// Gets or sets the dimension style overrides.
		/// </summary>
		public DxfDimensionStyleOverrides DimensionStyleOverrides
		{
			get => dimensionStyleOverrides_;
			set => dimensionStyleOverrides_ = value;
		}

		/// <summary>
		/// Gets or sets the has hook line.
		/// </summary>
		public bool HasHookLine
		{
			get => hasHookLine_;
			set => hasHookLine_ = value;
		}

		/// <summary>
		/// Gets or sets the hook line direction.
		/// </summary>
		public HookLineDirection HookLineDirection
		{
			get => hookLineDirection_;
			set => hookLineDirection_ = value;
		}

		/// <summary>
		/// Gets or sets the horizontal direction.
		/// </summary>
		public Vector3D HorizontalDirection
		{
			get => horizontalDirection_;
			set => horizontalDirection_ = value;
		}

		/// <summary>
		/// Gets or sets the last vertex offset from annotation.
		/// </summary>
		public Vector3D LastVertexOffsetFromAnnotation
		{
			get => lastVertexOffsetFromAnnotation_;
			set => lastVertexOffsetFromAnnotation_ = value;
		}

		/// <summary>
		/// Gets or sets the last vertex offset from block.
		/// </summary>
		public Vector3D LastVertexOffsetFromBlock
		{
			get => lastVertexOffsetFromBlock_;
			set => lastVertexOffsetFromBlock_ = value;
		}

		/// <summary>
		/// Gets or sets the origin.
		/// </summary>
		public Point3D Origin
		{
			get => origin_;
			set => origin_ = value;
		}

		/// <summary>
		/// Gets or sets the path type.
		/// </summary>
		public LeaderPathType PathType
		{
			get => pathType_;
			set => pathType_ = value;
		}

		/// <summary>
		/// Gets or sets the text annotation height.
		/// </summary>
		public double TextAnnotationHeight
		{
			get => textAnnotationHeight_;
			set => textAnnotationHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the text annotation width.
		/// </summary>
		public double TextAnnotationWidth
		{
			get => textAnnotationWidth_;
			set => textAnnotationWidth_ = value;
		}

		/// <summary>
		/// Gets the vertices.
		/// </summary>
		public List<Point3D> Vertices
		{
			get => vertices_;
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
		public override string EntityType => "LEADER";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbLeader";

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
			DxfLeader clone = (DxfLeader)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLeader();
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
			DxfLeader other = (DxfLeader)from;
			arrowHeadEnabled_ = other.arrowHeadEnabled_;
			associatedAnnotation_ = other.associatedAnnotation_;
			byBlockColor_ = other.byBlockColor_;
			creationType_ = other.creationType_;
			dimensionStyle_ = other.dimensionStyle_;
			dimensionStyleOverrides_ = other.dimensionStyleOverrides_;
			hasHookLine_ = other.hasHookLine_;
			hookLineDirection_ = other.hookLineDirection_;
			horizontalDirection_ = other.horizontalDirection_;
			lastVertexOffsetFromAnnotation_ = other.lastVertexOffsetFromAnnotation_;
			lastVertexOffsetFromBlock_ = other.lastVertexOffsetFromBlock_;
			origin_ = other.origin_;
			pathType_ = other.pathType_;
			textAnnotationHeight_ = other.textAnnotationHeight_;
			textAnnotationWidth_ = other.textAnnotationWidth_;
			zAxis_ = other.zAxis_;
			vertices_.Clear();
			vertices_.AddRange( other.vertices_ );
		}

		bool arrowHeadEnabled_;
		DxfEntity associatedAnnotation_;
		Color byBlockColor_;
		LeaderCreationType creationType_;
		DxfDimensionStyle dimensionStyle_;
		DxfDimensionStyleOverrides dimensionStyleOverrides_ = new DxfDimensionStyleOverrides();
		bool hasHookLine_;
		HookLineDirection hookLineDirection_;
		Vector3D horizontalDirection_ = Vector3D.XAxis;
		Vector3D lastVertexOffsetFromAnnotation_;
		Vector3D lastVertexOffsetFromBlock_;
		Point3D origin_;
		LeaderPathType pathType_;
		double textAnnotationHeight_;
		double textAnnotationWidth_;
		readonly List<Point3D> vertices_ = new List<Point3D>();
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
