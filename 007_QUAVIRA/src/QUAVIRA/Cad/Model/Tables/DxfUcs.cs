using QUAVIRA.Cad.Model;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Tables
{
	/// <summary>
	/// A user coordinate system: an origin and two axes, with the origins of its orthographic
	/// views.
	/// </summary>
	public class DxfUcs : DxfTableRecord
	{
		private Point3D origin_;
		private Vector3D xAxis_ = Vector3D.XAxis;
		private Vector3D yAxis_ = Vector3D.YAxis;
		private double elevation_;
		private OrthographicType orthographicViewType_;
		private DxfObjectReference orthographicReferenceRef_ = DxfObjectReference.Null;
		// The relative origins, indexed by OrthographicType (None included).
		private Vector3D[] relativeOrigins_ = new Vector3D[7];

		/// <summary>
		/// Initializes a world coordinate system without a name.
		/// </summary>
		public DxfUcs()
		{
		}

		/// <summary>
		/// Initializes a named coordinate system.
		/// </summary>
		public DxfUcs( string name, Point3D origin, Vector3D xAxis, Vector3D yAxis )
			: base( name )
		{
			origin_ = origin;
			xAxis_ = xAxis;
			yAxis_ = yAxis;
		}

		/// <summary>Gets or sets the origin in world coordinates.</summary>
		public Point3D Origin
		{
			get { return origin_; }
			set { origin_ = value; }
		}

		/// <summary>Gets or sets the X axis direction.</summary>
		public Vector3D XAxis
		{
			get { return xAxis_; }
			set { xAxis_ = value; }
		}

		/// <summary>Gets or sets the Y axis direction.</summary>
		public Vector3D YAxis
		{
			get { return yAxis_; }
			set { yAxis_ = value; }
		}

		/// <summary>Gets or sets the elevation.</summary>
		public double Elevation
		{
			get { return elevation_; }
			set { elevation_ = value; }
		}

		/// <summary>Gets or sets the orthographic view type of this coordinate system.</summary>
		public OrthographicType OrthographicViewType
		{
			get { return orthographicViewType_; }
			set { orthographicViewType_ = value; }
		}

		/// <summary>Gets or sets the coordinate system the orthographic views are relative to.</summary>
		public DxfUcs OrthographicReference
		{
			get { return (DxfUcs)orthographicReferenceRef_.Value; }
			set { orthographicReferenceRef_ = DxfObjectReference.GetReference( value ); }
		}

		/// <summary>Gets or sets the origin of the top orthographic view.</summary>
		public Vector3D OrthographicTopDOrigin
		{
			get { return GetRelativeOrigin( OrthographicType.Top ); }
			set { SetRelativeOrigin( OrthographicType.Top, value ); }
		}

		/// <summary>Gets or sets the origin of the bottom orthographic view.</summary>
		public Vector3D OrthographicBottomDOrigin
		{
			get { return GetRelativeOrigin( OrthographicType.Bottom ); }
			set { SetRelativeOrigin( OrthographicType.Bottom, value ); }
		}

		/// <summary>Gets or sets the origin of the front orthographic view.</summary>
		public Vector3D OrthographicFrontDOrigin
		{
			get { return GetRelativeOrigin( OrthographicType.Front ); }
			set { SetRelativeOrigin( OrthographicType.Front, value ); }
		}

		/// <summary>Gets or sets the origin of the back orthographic view.</summary>
		public Vector3D OrthographicBackDOrigin
		{
			get { return GetRelativeOrigin( OrthographicType.Back ); }
			set { SetRelativeOrigin( OrthographicType.Back, value ); }
		}

		/// <summary>Gets or sets the origin of the left orthographic view.</summary>
		public Vector3D OrthographicLeftDOrigin
		{
			get { return GetRelativeOrigin( OrthographicType.Left ); }
			set { SetRelativeOrigin( OrthographicType.Left, value ); }
		}

		/// <summary>Gets or sets the origin of the right orthographic view.</summary>
		public Vector3D OrthographicRightDOrigin
		{
			get { return GetRelativeOrigin( OrthographicType.Right ); }
			set { SetRelativeOrigin( OrthographicType.Right, value ); }
		}

		/// <summary>
		/// Returns the origin of the orthographic view of the specified type.
		/// </summary>
		public Vector3D GetRelativeOrigin( OrthographicType orthographicType )
		{
			return relativeOrigins_[(int)orthographicType];
		}

		/// <summary>
		/// Sets the origin of the orthographic view of the specified type.
		/// </summary>
		public void SetRelativeOrigin( OrthographicType orthographicType, Vector3D origin )
		{
			relativeOrigins_[(int)orthographicType] = origin;
		}

		/// <summary>
		/// Returns the clone of this coordinate system in <paramref name="cloneContext"/>.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfUcs clone = (DxfUcs)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfUcs();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the axes, origins and view type of <paramref name="from"/>.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfUcs ucs = (DxfUcs)from;
			origin_ = ucs.origin_;
			xAxis_ = ucs.xAxis_;
			yAxis_ = ucs.yAxis_;
			elevation_ = ucs.elevation_;
			orthographicViewType_ = ucs.orthographicViewType_;
			relativeOrigins_ = (Vector3D[])ucs.relativeOrigins_.Clone();
			OrthographicReference = CloneResolver.ResolveUcs( cloneContext, ucs.OrthographicReference );
		}
	}
}
