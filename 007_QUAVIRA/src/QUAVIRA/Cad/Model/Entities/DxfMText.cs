using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Multiline text entity.
	/// </summary>
	public partial class DxfMText : DxfEntity, IAnnotative
	{
		/// <summary>
		/// Gets or sets the attachment point.
		/// </summary>
		public AttachmentPoint AttachmentPoint
		{
			get => attachmentPoint_;
			set => attachmentPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the background fill flags.
		/// </summary>
		public BackgroundFillFlags BackgroundFillFlags
		{
			get => backgroundFillFlags_;
			set => backgroundFillFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the background fill info.
		/// </summary>
		public BackgroundFillInfo BackgroundFillInfo
		{
			get => backgroundFillInfo_;
			set => backgroundFillInfo_ = value;
		}

		/// <summary>
		/// Gets or sets the box height.
		/// </summary>
		public double BoxHeight
		{
			get => boxHeight_;
			set => boxHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the box width.
		/// </summary>
		public double BoxWidth
		{
			get => boxWidth_;
			set => boxWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the columns data.
		/// </summary>
		public ColumnsData ColumnsData
		{
			get => columnsData_;
			set => columnsData_ = value;
		}

		/// <summary>
		/// Gets or sets the default flag.
		/// </summary>
		public bool DefaultFlag
		{
			get => defaultFlag_;
			set => defaultFlag_ = value;
		}

		/// <summary>
		/// Gets or sets the drawing direction.
		/// </summary>
		public DrawingDirection DrawingDirection
		{
			get => drawingDirection_;
			set => drawingDirection_ = value;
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
		/// Gets or sets the insertion point.
		/// </summary>
		public Point3D InsertionPoint
		{
			get => insertionPoint_;
			set => insertionPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the is annotative.
		/// </summary>
		public bool IsAnnotative
		{
			get => isAnnotative_;
			set => isAnnotative_ = value;
		}

		/// <summary>
		/// Gets or sets the line spacing factor.
		/// </summary>
		public double LineSpacingFactor
		{
			get => lineSpacingFactor_;
			set => lineSpacingFactor_ = value;
		}

		/// <summary>
		/// Gets or sets the line spacing style.
		/// </summary>
		public LineSpacingStyle LineSpacingStyle
		{
			get => lineSpacingStyle_;
			set => lineSpacingStyle_ = value;
		}

		/// <summary>
		/// Gets or sets the reference rectangle height.
		/// </summary>
		public double ReferenceRectangleHeight
		{
			get => referenceRectangleHeight_;
			set => referenceRectangleHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the reference rectangle width.
		/// </summary>
		public double ReferenceRectangleWidth
		{
			get => referenceRectangleWidth_;
			set => referenceRectangleWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the registered application.
		/// </summary>
		public DxfHandledObject RegisteredApplication
		{
			get => registeredApplication_;
			set => registeredApplication_ = value;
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
		/// The text style the text is laid out in: its own, or else the model's default.
		/// </summary>
		public DxfTextStyle GetStyle( DxfModel model )
		{
			return style_ ?? model?.DefaultTextStyle;
		}

		/// <summary>
		/// The context the text is laid out in: its reference width and columns, breaking lines
		/// where <paramref name="resolver"/> finds breaks (none when it is null).
		/// </summary>
		internal QUAVIRA.Cad.Model.Text.LayoutContext CreateLayoutContext( QUAVIRA.Cad.Model.Text.ITokenParser resolver,
			QUAVIRA.Cad.Model.Text.WhiteSpaceHandlingFlags whiteSpaceHandling )
		{
			return new QUAVIRA.Cad.Model.Text.LayoutContext( ReferenceRectangleWidth, whiteSpaceHandling, this )
			{
				Resolver = resolver ?? QUAVIRA.Cad.Model.Text.TextDefaults.NullResolver
			};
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
		/// Gets or sets the version.
		/// </summary>
		public short Version
		{
			get => version_;
			set => version_ = value;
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
		public override string EntityType => "MTEXT";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbMText";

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
			DxfMText clone = (DxfMText)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfMText();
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
			DxfMText other = (DxfMText)from;
			attachmentPoint_ = other.attachmentPoint_;
			backgroundFillFlags_ = other.backgroundFillFlags_;
			backgroundFillInfo_ = other.backgroundFillInfo_;
			boxHeight_ = other.boxHeight_;
			boxWidth_ = other.boxWidth_;
			columnsData_ = other.columnsData_;
			defaultFlag_ = other.defaultFlag_;
			drawingDirection_ = other.drawingDirection_;
			height_ = other.height_;
			insertionPoint_ = other.insertionPoint_;
			isAnnotative_ = other.isAnnotative_;
			lineSpacingFactor_ = other.lineSpacingFactor_;
			lineSpacingStyle_ = other.lineSpacingStyle_;
			referenceRectangleHeight_ = other.referenceRectangleHeight_;
			referenceRectangleWidth_ = other.referenceRectangleWidth_;
			registeredApplication_ = other.registeredApplication_;
			style_ = other.style_;
			text_ = other.text_;
			version_ = other.version_;
			xAxis_ = other.xAxis_;
			zAxis_ = other.zAxis_;
		}

		AttachmentPoint attachmentPoint_ = AttachmentPoint.TopLeft;
		BackgroundFillFlags backgroundFillFlags_;
		BackgroundFillInfo backgroundFillInfo_;
		double boxHeight_;
		double boxWidth_;
		ColumnsData columnsData_;
		bool defaultFlag_;
		DrawingDirection drawingDirection_ = DrawingDirection.LeftToRight;
		double height_;
		Point3D insertionPoint_;
		bool isAnnotative_;
		double lineSpacingFactor_ = 1;
		LineSpacingStyle lineSpacingStyle_ = LineSpacingStyle.AtLeast;
		double referenceRectangleHeight_;
		double referenceRectangleWidth_;
		DxfHandledObject registeredApplication_;
		DxfTextStyle style_;
		string text_;
		short version_;
		Vector3D xAxis_ = Vector3D.XAxis;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
