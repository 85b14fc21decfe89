using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Single line text entity.
	/// </summary>
	public partial class DxfText : DxfEntity
	{
		/// <summary>
		/// Gets or sets the alignment point1.
		/// </summary>
		public Point3D AlignmentPoint1
		{
			get => alignmentPoint1_;
			set => alignmentPoint1_ = value;
		}

		/// <summary>
		/// Gets or sets the alignment point2.
		/// </summary>
		public Point3D? AlignmentPoint2
		{
			get => alignmentPoint2_;
			set => alignmentPoint2_ = value;
		}

		/// <summary>
		/// Gets or sets the display text.
		/// </summary>
		public string DisplayText
		{
			get => displayText_ ?? text_;
			set => displayText_ = value;
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		public double Height
		{
			get => height_;
			set => height_ = value;
		}

		/// <summary>
		/// Gets or sets the horizontal alignment.
		/// </summary>
		public TextHorizontalAlignment HorizontalAlignment
		{
			get => horizontalAlignment_;
			set => horizontalAlignment_ = value;
		}

		/// <summary>
		/// Gets or sets the oblique angle.
		/// </summary>
		public double ObliqueAngle
		{
			get => obliqueAngle_;
			set => obliqueAngle_ = value;
		}

		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		public double Rotation
		{
			get => rotation_;
			set => rotation_ = value;
		}

		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		public DxfTextStyle Style
		{
			get => style_;
			set => style_ = value;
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
		/// Gets or sets the text generation flags.
		/// </summary>
		public TextGenerationFlags TextGenerationFlags
		{
			get => textGenerationFlags_;
			set => textGenerationFlags_ = value;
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
		/// Gets or sets the vertical alignment.
		/// </summary>
		public TextVerticalAlignment VerticalAlignment
		{
			get => verticalAlignment_;
			set => verticalAlignment_ = value;
		}

		/// <summary>
		/// Gets or sets the width factor.
		/// </summary>
		public double WidthFactor
		{
			get => widthFactor_;
			set => widthFactor_ = value;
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
		public override string EntityType => "TEXT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbText";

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
			DxfText clone = (DxfText)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfText();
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
			DxfText other = (DxfText)from;
			alignmentPoint1_ = other.alignmentPoint1_;
			alignmentPoint2_ = other.alignmentPoint2_;
			displayText_ = other.displayText_;
			height_ = other.height_;
			horizontalAlignment_ = other.horizontalAlignment_;
			obliqueAngle_ = other.obliqueAngle_;
			rotation_ = other.rotation_;
			style_ = other.style_;
			text_ = other.text_;
			textGenerationFlags_ = other.textGenerationFlags_;
			thickness_ = other.thickness_;
			verticalAlignment_ = other.verticalAlignment_;
			widthFactor_ = other.widthFactor_;
			zAxis_ = other.zAxis_;
		}

		Point3D alignmentPoint1_;
		Point3D? alignmentPoint2_;
		string displayText_;
		double height_;
		TextHorizontalAlignment horizontalAlignment_;
		double obliqueAngle_;
		double rotation_;
		DxfTextStyle style_;
		string text_;
		TextGenerationFlags textGenerationFlags_;
		double thickness_;
		TextVerticalAlignment verticalAlignment_;
		double widthFactor_ = 1;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
