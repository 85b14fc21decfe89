using System.Collections.Generic;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Spline entity.
	/// </summary>
	public partial class DxfSpline : DxfEntity
	{
		/// <summary>
		/// Gets or sets the closed.
		/// </summary>
		public bool Closed
		{
			get => closed_;
			set => closed_ = value;
		}

		/// <summary>
		/// Gets the control points.
		/// </summary>
		public List<Point3D> ControlPoints
		{
			get => controlPoints_;
		}

		/// <summary>
		/// Gets or sets the degree.
		/// </summary>
		public int Degree
		{
			get => degree_;
			set => degree_ = value;
		}

		/// <summary>
		/// Gets the fit points.
		/// </summary>
		public List<Point3D> FitPoints
		{
			get => fitPoints_;
		}

		/// <summary>
		/// Gets or sets the knot parameterization.
		/// </summary>
		public KnotParameterization KnotParameterization
		{
			get => knotParameterization_;
			set => knotParameterization_ = value;
		}

		/// <summary>
		/// Gets the knots.
		/// </summary>
		public List<double> Knots
		{
			get => knots_;
		}

		/// <summary>
		/// Gets or sets the rational.
		/// </summary>
		public bool Rational
		{
			get => rational_;
			set => rational_ = value;
		}

		/// <summary>
		/// Gets the weights.
		/// </summary>
		public List<double> Weights
		{
			get => weights_;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "SPLINE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbSpline";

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
			DxfSpline clone = (DxfSpline)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfSpline();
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
			DxfSpline other = (DxfSpline)from;
			closed_ = other.closed_;
			degree_ = other.degree_;
			endTangent_ = other.endTangent_;
			knotParameterization_ = other.knotParameterization_;
			rational_ = other.rational_;
			startTangent_ = other.startTangent_;
			zAxis_ = other.zAxis_;
			controlPoints_.Clear();
			controlPoints_.AddRange( other.controlPoints_ );
			fitPoints_.Clear();
			fitPoints_.AddRange( other.fitPoints_ );
			knots_.Clear();
			knots_.AddRange( other.knots_ );
			weights_.Clear();
			weights_.AddRange( other.weights_ );
		}

		bool closed_;
		readonly List<Point3D> controlPoints_ = new List<Point3D>();
		int degree_;
		Vector3D endTangent_;
		readonly List<Point3D> fitPoints_ = new List<Point3D>();
		KnotParameterization knotParameterization_;
		readonly List<double> knots_ = new List<double>();
		bool rational_;
		Vector3D startTangent_;
		readonly List<double> weights_ = new List<double>();
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
