using System.Collections.Generic;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Multiline entity.
	/// </summary>
	public partial class DxfMLine : DxfEntity
	{
		/// <summary>
		/// A multiline segment: its start vertex and the element parameters.
		/// </summary>
		public partial class Segment
		{
			/// <summary>
			/// The parameters and area fill parameters of one multiline element in a segment.
			/// </summary>
			public partial class Element
			{
			}

			/// <summary>
			/// Gets or sets the direction.
			/// </summary>
			public Vector3D Direction
			{
				get => direction_;
				set => direction_ = value;
			}

			/// <summary>
			/// Gets the elements.
			/// </summary>
			public List<DxfMLine.Segment.Element> Elements
			{
				get => elements_;
			}

			/// <summary>
			/// Gets or sets the miter direction.
			/// </summary>
			public Vector3D MiterDirection
			{
				get => miterDirection_;
				set => miterDirection_ = value;
			}

			/// <summary>
			/// Gets or sets the position.
			/// </summary>
			public Point3D Position
			{
				get => position_;
				set => position_ = value;
			}

			Vector3D direction_;
			readonly List<DxfMLine.Segment.Element> elements_ = new List<DxfMLine.Segment.Element>();
			Vector3D miterDirection_;
			Point3D position_;
		}

		/// <summary>
		/// Gets or sets the alignment.
		/// </summary>
		public MLineAlignment Alignment
		{
			get => alignment_;
			set => alignment_ = value;
		}

		/// <summary>
		/// Gets or sets the closed.
		/// </summary>
		public bool Closed
		{
			get => closed_;
			set => closed_ = value;
		}

		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		public MLineFlags Flags
		{
			get => flags_;
			set => flags_ = value;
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
		/// Gets the segments.
		/// </summary>
		public List<DxfMLine.Segment> Segments
		{
			get => segments_;
		}

		/// <summary>
		/// Gets or sets the start point.
		/// </summary>
		public Point3D StartPoint
		{
			get => startPoint_;
			set => startPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		public DxfMLineStyle Style
		{
			get => style_;
			set => style_ = value;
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
		public override string EntityType => "MLINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbMline";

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
			DxfMLine clone = (DxfMLine)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMLine();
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
			DxfMLine other = (DxfMLine)from;
			alignment_ = other.alignment_;
			closed_ = other.closed_;
			flags_ = other.flags_;
			scaleFactor_ = other.scaleFactor_;
			startPoint_ = other.startPoint_;
			style_ = other.style_;
			zAxis_ = other.zAxis_;
			segments_.Clear();
			segments_.AddRange( other.segments_ );
		}

		MLineAlignment alignment_;
		bool closed_;
		MLineFlags flags_;
		double scaleFactor_;
		readonly List<DxfMLine.Segment> segments_ = new List<DxfMLine.Segment>();
		Point3D startPoint_;
		DxfMLineStyle style_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
