using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// OLE frame entity.
	/// </summary>
	public partial class DxfOle : DxfEntity
	{
		/// <summary>
		/// Gets or sets the advise type.
		/// </summary>
		public DxfOle.Aspect AdviseType
		{
			get => adviseType_;
			set => adviseType_ = value;
		}

		/// <summary>
		/// Gets or sets the draw aspect.
		/// </summary>
		public DxfOle.Aspect DrawAspect
		{
			get => drawAspect_;
			set => drawAspect_ = value;
		}

		/// <summary>
		/// Gets or sets the himetric height.
		/// </summary>
		public short HimetricHeight
		{
			get => himetricHeight_;
			set => himetricHeight_ = value;
		}

		/// <summary>
		/// Gets or sets the himetric width.
		/// </summary>
		public short HimetricWidth
		{
			get => himetricWidth_;
			set => himetricWidth_ = value;
		}

		/// <summary>
		/// Gets or sets the item id.
		/// </summary>
		public int ItemId
		{
			get => itemId_;
			set => itemId_ = value;
		}

		/// <summary>
		/// Gets or sets the lower left.
		/// </summary>
		public Point3D LowerLeft
		{
			get => lowerLeft_;
			set => lowerLeft_ = value;
		}

		/// <summary>
		/// Gets or sets the lower right.
		/// </summary>
		public Point3D LowerRight
		{
			get => lowerRight_;
			set => lowerRight_ = value;
		}

		/// <summary>
		/// Gets or sets the moniker.
		/// </summary>
		public bool Moniker
		{
			get => moniker_;
			set => moniker_ = value;
		}

		/// <summary>
		/// Gets or sets the ole data.
		/// </summary>
		public byte[] OleData
		{
			get => oleData_;
			set => oleData_ = value;
		}

		/// <summary>
		/// Gets or sets the ole data version.
		/// </summary>
		public short OleDataVersion
		{
			get => oleDataVersion_;
			set => oleDataVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the ole item version.
		/// </summary>
		public int OleItemVersion
		{
			get => oleItemVersion_;
			set => oleItemVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the ole object type.
		/// </summary>
		public DxfOle.Type OleObjectType
		{
			get => oleObjectType_;
			set => oleObjectType_ = value;
		}

		/// <summary>
		/// Gets or sets the quality.
		/// </summary>
		public DxfOle.QualityType Quality
		{
			get => quality_;
			set => quality_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown byte1.
		/// </summary>
		public byte UnknownByte1
		{
			get => unknownByte1_;
			set => unknownByte1_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown byte2.
		/// </summary>
		public byte UnknownByte2
		{
			get => unknownByte2_;
			set => unknownByte2_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown long.
		/// </summary>
		public int UnknownLong
		{
			get => unknownLong_;
			set => unknownLong_ = value;
		}

		/// <summary>
		/// Gets or sets the upper left.
		/// </summary>
		public Point3D UpperLeft
		{
			get => upperLeft_;
			set => upperLeft_ = value;
		}

		/// <summary>
		/// Gets or sets the upper right.
		/// </summary>
		public Point3D UpperRight
		{
			get => upperRight_;
			set => upperRight_ = value;
		}

		/// <summary>
		/// Gets or sets the user type.
		/// </summary>
		public string UserType
		{
			get => userType_;
			set => userType_ = value;
		}

		/// <summary>
		/// The entity type name.
		/// </summary>
		public override string EntityType => "OLE2FRAME";

		/// <summary>
		/// The subclass marker.
		/// </summary>
		public override string AcClass => "AcDbOle2Frame";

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
			DxfOle clone = (DxfOle)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfOle();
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
			DxfOle other = (DxfOle)from;
			adviseType_ = other.adviseType_;
			drawAspect_ = other.drawAspect_;
			himetricHeight_ = other.himetricHeight_;
			himetricWidth_ = other.himetricWidth_;
			itemId_ = other.itemId_;
			lowerLeft_ = other.lowerLeft_;
			lowerRight_ = other.lowerRight_;
			moniker_ = other.moniker_;
			oleData_ = other.oleData_;
			oleDataVersion_ = other.oleDataVersion_;
			oleItemVersion_ = other.oleItemVersion_;
			oleObjectType_ = other.oleObjectType_;
			quality_ = other.quality_;
			unknownByte1_ = other.unknownByte1_;
			unknownByte2_ = other.unknownByte2_;
			unknownLong_ = other.unknownLong_;
			upperLeft_ = other.upperLeft_;
			upperRight_ = other.upperRight_;
			userType_ = other.userType_;
		}

		DxfOle.Aspect adviseType_;
		DxfOle.Aspect drawAspect_;
		short himetricHeight_;
		short himetricWidth_;
		int itemId_;
		Point3D lowerLeft_;
		Point3D lowerRight_;
		bool moniker_;
		byte[] oleData_;
		short oleDataVersion_;
		int oleItemVersion_;
		DxfOle.Type oleObjectType_;
		DxfOle.QualityType quality_;
		byte unknownByte1_;
		byte unknownByte2_;
		int unknownLong_;
		Point3D upperLeft_;
		Point3D upperRight_;
		string userType_;
	}
}
