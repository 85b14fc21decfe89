using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Geometric tolerance entity.
	/// </summary>
	public partial class DxfTolerance : DxfEntity
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfTolerance()
		{
		}

		/// <summary>
		/// Constructor taking the model, whose current dimension style the tolerance takes.
		/// </summary>
		public DxfTolerance( DxfModel model )
		{
			dimensionStyle_ = model.CurrentDimensionStyle;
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
		/// Gets or sets the insertion point.
		/// </summary>
		public Point3D InsertionPoint
		{
			get => insertionPoint_;
			set => insertionPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public string Text
		{
			get => text_;
			set => text_ = value;
		}

		/// <summary>
		/// Gets or sets the x axis.
		/// </summary>
		public Vector3D XAxis
		{
			get => xAxis_;
			set => xAxis_ = value;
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
		public override string EntityType => "TOLERANCE";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbFcf";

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
			DxfTolerance clone = (DxfTolerance)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfTolerance();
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
			DxfTolerance other = (DxfTolerance)from;
			dimensionStyle_ = other.dimensionStyle_;
			dimensionStyleOverrides_ = other.dimensionStyleOverrides_;
			insertionPoint_ = other.insertionPoint_;
			text_ = other.text_;
			xAxis_ = other.xAxis_;
			zAxis_ = other.zAxis_;
		}

		DxfDimensionStyle dimensionStyle_;
		DxfDimensionStyleOverrides dimensionStyleOverrides_;
		Point3D insertionPoint_;
		string text_;
		Vector3D xAxis_ = Vector3D.XAxis;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
