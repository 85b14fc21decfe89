using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Lightweight polyline entity.
	/// </summary>
	public partial class DxfLwPolyline : DxfEntity
	{
		/// <summary>
		/// A lightweight polyline vertex.
		/// </summary>
		public partial class Vertex : IVertex2D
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
			/// Gets or sets the id.
			/// </summary>
			public int Id
			{
				get => id_;
				set => id_ = value;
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

			double bulge_;
			double endWidth_;
			int id_;
			Point2D position_;
			double startWidth_;
		}

		/// <summary>
		/// Gets or sets the constant width.
		/// </summary>
		public double ConstantWidth
		{
			get => constantWidth_;
			set => constantWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the elevation.
		/// </summary>
		public double Elevation
		{
			get => elevation_;
			set => elevation_ = value;
		}

		/// <summary>
		/// Gets or sets the raw flags.
		/// </summary>
		public PolylineFlags RawFlags
		{
			get => rawFlags_;
			set => rawFlags_ = value;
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
		/// Gets the vertices.
		/// </summary>
		public List<DxfLwPolyline.Vertex> Vertices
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
		public override string EntityType => "LWPOLYLINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbPolyline";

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
			DxfLwPolyline clone = (DxfLwPolyline)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfLwPolyline();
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
			DxfLwPolyline other = (DxfLwPolyline)from;
			constantWidth_ = other.constantWidth_;
			elevation_ = other.elevation_;
			rawFlags_ = other.rawFlags_;
			thickness_ = other.thickness_;
			zAxis_ = other.zAxis_;
			vertices_.Clear();
			vertices_.AddRange( other.vertices_ );
		}

		double constantWidth_;
		double elevation_;
		PolylineFlags rawFlags_;
		double thickness_;
		readonly List<DxfLwPolyline.Vertex> vertices_ = new List<DxfLwPolyline.Vertex>();
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
