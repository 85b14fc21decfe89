using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Ellipse entity, or an elliptical arc between two parameters.
	/// </summary>
	public partial class DxfEllipse : DxfEntity
	{
		/// <summary>
		/// Gets or sets the center.
		/// </summary>
		public Point3D Center
		{
			get => center_;
			set => center_ = value;
		}

		/// <summary>
		/// Gets or sets the end parameter.
		/// </summary>
		public double EndParameter
		{
			get => endParameter_;
			set => endParameter_ = value;
		}

		/// <summary>
		/// Gets or sets the major axis end point.
		/// </summary>
		public Vector3D MajorAxisEndPoint
		{
			get => majorAxisEndPoint_;
			set => majorAxisEndPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the minor to major ratio.
		/// </summary>
		public double MinorToMajorRatio
		{
			get => minorToMajorRatio_;
			set => minorToMajorRatio_ = value;
		}

		/// <summary>
		/// Gets or sets the start parameter.
		/// </summary>
		public double StartParameter
		{
			get => startParameter_;
			set => startParameter_ = value;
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
		public override string EntityType => "ELLIPSE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbEllipse";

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
			DxfEllipse clone = (DxfEllipse)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfEllipse();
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
			DxfEllipse other = (DxfEllipse)from;
			center_ = other.center_;
			endParameter_ = other.endParameter_;
			majorAxisEndPoint_ = other.majorAxisEndPoint_;
			minorToMajorRatio_ = other.minorToMajorRatio_;
			startParameter_ = other.startParameter_;
			zAxis_ = other.zAxis_;
		}

		Point3D center_;
		double endParameter_;
		Vector3D majorAxisEndPoint_ = Vector3D.XAxis;
		double minorToMajorRatio_;
		double startParameter_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
