using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Hatch entity.
	/// </summary>
	public partial class DxfHatch : DxfEntity
	{
		/// <summary>
		/// A hatch boundary path: a polyline or a list of edges.
		/// </summary>
		public partial class BoundaryPath
		{
			/// <summary>
			/// Polyline data of a boundary path.
			/// </summary>
			public partial class Polyline
			{
				/// <summary>
				/// A boundary polyline vertex.
				/// </summary>
				public partial class Vertex
				{
				}
			}

			/// <summary>
			/// Gets the boundary objects.
			/// </summary>
			public List<DxfEntity> BoundaryObjects
			{
				get => boundaryObjects_;
			}

			/// <summary>
			/// Gets or sets the polyline data.
			/// </summary>
			public DxfHatch.BoundaryPath.Polyline PolylineData
			{
				get => polylineData_;
				set => polylineData_ = value;
			}

			/// <summary>
			/// Gets or sets the type.
			/// </summary>
			public BoundaryPathType Type
			{
				get => type_;
				set => type_ = value;
			}

			readonly List<DxfEntity> boundaryObjects_ = new List<DxfEntity>();
			DxfHatch.BoundaryPath.Polyline polylineData_;
			BoundaryPathType type_;
		}

		/// <summary>
		/// Gets or sets the associative.
		/// </summary>
		public bool Associative
		{
			get => associative_;
			set => associative_ = value;
		}

		/// <summary>
		/// Gets the boundary paths.
		/// </summary>
		public List<DxfHatch.BoundaryPath> BoundaryPaths
		{
			get => boundaryPaths_;
		}

		/// <summary>
		/// Gets or sets the color gradient.
		/// </summary>
		public DxfColorGradient ColorGradient
		{
			get => colorGradient_;
			set => colorGradient_ = value;
		}

		/// <summary>
		/// Gets or sets the elevation point.
		/// </summary>
		public Point3D ElevationPoint
		{
			get => elevationPoint_;
			set => elevationPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the hatch pattern angle.
		/// </summary>
		public double HatchPatternAngle
		{
			get => hatchPatternAngle_;
			set => hatchPatternAngle_ = value;
		}

		/// <summary>
		/// Gets or sets the hatch pattern type.
		/// </summary>
		public HatchPatternType HatchPatternType
		{
			get => hatchPatternType_;
			set => hatchPatternType_ = value;
		}

		/// <summary>
		/// Gets or sets the hatch style.
		/// </summary>
		public HatchStyle HatchStyle
		{
			get => hatchStyle_;
			set => hatchStyle_ = value;
		}

		/// <summary>
		/// Gets or sets the is double.
		/// </summary>
		public bool IsDouble
		{
			get => isDouble_;
			set => isDouble_ = value;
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
		/// Gets or sets the pattern.
		/// </summary>
		public DxfPattern Pattern
		{
			get => pattern_;
			set => pattern_ = value;
		}

		/// <summary>
		/// Gets or sets the pixel size.
		/// </summary>
		public double PixelSize
		{
			get => pixelSize_;
			set => pixelSize_ = value;
		}

		/// <summary>
		/// Gets or sets the scale.
		/// </summary>
		public double Scale
		{
			get => scale_;
			set => scale_ = value;
		}

		/// <summary>
		/// Gets the seed points.
		/// </summary>
		public List<Point2D> SeedPoints
		{
			get => seedPoints_;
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
		public override string EntityType => "HATCH";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbHatch";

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
			DxfHatch clone = (DxfHatch)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfHatch();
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
			DxfHatch other = (DxfHatch)from;
			associative_ = other.associative_;
			colorGradient_ = other.colorGradient_;
			elevationPoint_ = other.elevationPoint_;
			hatchPatternAngle_ = other.hatchPatternAngle_;
			hatchPatternType_ = other.hatchPatternType_;
			hatchStyle_ = other.hatchStyle_;
			isDouble_ = other.isDouble_;
			name_ = other.name_;
			pattern_ = other.pattern_?.Clone();
			pixelSize_ = other.pixelSize_;
			scale_ = other.scale_;
			zAxis_ = other.zAxis_;
			boundaryPaths_.Clear();
			foreach ( BoundaryPath path in other.boundaryPaths_ )
				boundaryPaths_.Add( path.Clone() );
			seedPoints_.Clear();
			seedPoints_.AddRange( other.seedPoints_ );
		}

		bool associative_;
		readonly List<DxfHatch.BoundaryPath> boundaryPaths_ = new List<DxfHatch.BoundaryPath>();
		DxfColorGradient colorGradient_;
		Point3D elevationPoint_;
		double hatchPatternAngle_;
		HatchPatternType hatchPatternType_;
		HatchStyle hatchStyle_;
		bool isDouble_;
		string name_;
		DxfPattern pattern_;
		double pixelSize_;
		double scale_ = 1;
		readonly List<Point2D> seedPoints_ = new List<Point2D>();
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
