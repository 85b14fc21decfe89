using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of the dimension entities.
	/// </summary>
	public abstract partial class DxfDimension : DxfEntity
	{
		/// <summary>
		/// Aligned dimension: the distance between two points, measured along the line joining them.
		/// </summary>
		public partial class Aligned : DxfDimension
		{
			/// <summary>
			/// Gets or sets the dimension line location.
			/// </summary>
			public Point3D DimensionLineLocation
			{
				get => dimensionLineLocation_;
				set => dimensionLineLocation_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line1 start point.
			/// </summary>
			public Point3D ExtensionLine1StartPoint
			{
				get => extensionLine1StartPoint_;
				set => extensionLine1StartPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line2 start point.
			/// </summary>
			public Point3D ExtensionLine2StartPoint
			{
				get => extensionLine2StartPoint_;
				set => extensionLine2StartPoint_ = value;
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
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbAlignedDimension";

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
				Aligned clone = (Aligned)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Aligned();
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
				Aligned other = (Aligned)from;
				dimensionLineLocation_ = other.dimensionLineLocation_;
				extensionLine1StartPoint_ = other.extensionLine1StartPoint_;
				extensionLine2StartPoint_ = other.extensionLine2StartPoint_;
				obliqueAngle_ = other.obliqueAngle_;
			}

			Point3D dimensionLineLocation_;
			Point3D extensionLine1StartPoint_;
			Point3D extensionLine2StartPoint_;
			double obliqueAngle_;
		}

		/// <summary>
		/// Linear (rotated) dimension: the distance between two points along a rotated direction.
		/// </summary>
		public partial class Linear : DxfDimension.Aligned
		{
			/// <summary>
			/// Gets or sets the rotation.
			/// </summary>
			public double Rotation
			{
				get => rotation_;
				set => rotation_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbRotatedDimension";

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
				Linear clone = (Linear)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Linear();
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
				Linear other = (Linear)from;
				rotation_ = other.rotation_;
			}

			double rotation_;
		}

		/// <summary>
		/// Angular dimension given by a vertex and two points.
		/// </summary>
		public partial class Angular3Point : DxfDimension
		{
			/// <summary>
			/// Gets or sets the angle vertex.
			/// </summary>
			public Point3D AngleVertex
			{
				get => angleVertex_;
				set => angleVertex_ = value;
			}

			/// <summary>
			/// Gets or sets the dimension line arc point.
			/// </summary>
			public Point3D DimensionLineArcPoint
			{
				get => dimensionLineArcPoint_;
				set => dimensionLineArcPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line1 start point.
			/// </summary>
			public Point3D ExtensionLine1StartPoint
			{
				get => extensionLine1StartPoint_;
				set => extensionLine1StartPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line2 start point.
			/// </summary>
			public Point3D ExtensionLine2StartPoint
			{
				get => extensionLine2StartPoint_;
				set => extensionLine2StartPoint_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDb3PointAngularDimension";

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
				Angular3Point clone = (Angular3Point)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Angular3Point();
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
				Angular3Point other = (Angular3Point)from;
				angleVertex_ = other.angleVertex_;
				dimensionLineArcPoint_ = other.dimensionLineArcPoint_;
				extensionLine1StartPoint_ = other.extensionLine1StartPoint_;
				extensionLine2StartPoint_ = other.extensionLine2StartPoint_;
			}

			Point3D angleVertex_;
			Point3D dimensionLineArcPoint_;
			Point3D extensionLine1StartPoint_;
			Point3D extensionLine2StartPoint_;
		}

		/// <summary>
		/// Angular dimension between two lines.
		/// </summary>
		public partial class Angular4Point : DxfDimension
		{
			/// <summary>
			/// Gets or sets the dimension line arc point.
			/// </summary>
			public Point3D DimensionLineArcPoint
			{
				get => dimensionLineArcPoint_;
				set => dimensionLineArcPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line1 end point.
			/// </summary>
			public Point3D ExtensionLine1EndPoint
			{
				get => extensionLine1EndPoint_;
				set => extensionLine1EndPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line1 start point.
			/// </summary>
			public Point3D ExtensionLine1StartPoint
			{
				get => extensionLine1StartPoint_;
				set => extensionLine1StartPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line2 end point.
			/// </summary>
			public Point3D ExtensionLine2EndPoint
			{
				get => extensionLine2EndPoint_;
				set => extensionLine2EndPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line2 start point.
			/// </summary>
			public Point3D ExtensionLine2StartPoint
			{
				get => extensionLine2StartPoint_;
				set => extensionLine2StartPoint_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDb2LineAngularDimension";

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
				Angular4Point clone = (Angular4Point)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Angular4Point();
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
				Angular4Point other = (Angular4Point)from;
				dimensionLineArcPoint_ = other.dimensionLineArcPoint_;
				extensionLine1EndPoint_ = other.extensionLine1EndPoint_;
				extensionLine1StartPoint_ = other.extensionLine1StartPoint_;
				extensionLine2EndPoint_ = other.extensionLine2EndPoint_;
				extensionLine2StartPoint_ = other.extensionLine2StartPoint_;
			}

			Point3D dimensionLineArcPoint_;
			Point3D extensionLine1EndPoint_;
			Point3D extensionLine1StartPoint_;
			Point3D extensionLine2EndPoint_;
			Point3D extensionLine2StartPoint_;
		}

		/// <summary>
		/// Arc length dimension.
		/// </summary>
		public partial class Arc : DxfDimension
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
			/// Gets or sets the dimension line arc point.
			/// </summary>
			public Point3D DimensionLineArcPoint
			{
				get => dimensionLineArcPoint_;
				set => dimensionLineArcPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the end angle.
			/// </summary>
			public double EndAngle
			{
				get => endAngle_;
				set => endAngle_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line1 start point.
			/// </summary>
			public Point3D ExtensionLine1StartPoint
			{
				get => extensionLine1StartPoint_;
				set => extensionLine1StartPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the extension line2 start point.
			/// </summary>
			public Point3D ExtensionLine2StartPoint
			{
				get => extensionLine2StartPoint_;
				set => extensionLine2StartPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the has leader.
			/// </summary>
			public bool HasLeader
			{
				get => hasLeader_;
				set => hasLeader_ = value;
			}

			/// <summary>
			/// Gets or sets the is partial.
			/// </summary>
			public bool IsPartial
			{
				get => isPartial_;
				set => isPartial_ = value;
			}

			/// <summary>
			/// Gets or sets the leader point1.
			/// </summary>
			public Point3D LeaderPoint1
			{
				get => leaderPoint1_;
				set => leaderPoint1_ = value;
			}

			/// <summary>
			/// Gets or sets the leader point2.
			/// </summary>
			public Point3D LeaderPoint2
			{
				get => leaderPoint2_;
				set => leaderPoint2_ = value;
			}

			/// <summary>
			/// Gets or sets the start angle.
			/// </summary>
			public double StartAngle
			{
				get => startAngle_;
				set => startAngle_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "ARC_DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbArcDimension";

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
				Arc clone = (Arc)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Arc();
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
				Arc other = (Arc)from;
				center_ = other.center_;
				dimensionLineArcPoint_ = other.dimensionLineArcPoint_;
				endAngle_ = other.endAngle_;
				extensionLine1StartPoint_ = other.extensionLine1StartPoint_;
				extensionLine2StartPoint_ = other.extensionLine2StartPoint_;
				hasLeader_ = other.hasLeader_;
				isPartial_ = other.isPartial_;
				leaderPoint1_ = other.leaderPoint1_;
				leaderPoint2_ = other.leaderPoint2_;
				startAngle_ = other.startAngle_;
			}

			Point3D center_;
			Point3D dimensionLineArcPoint_;
			double endAngle_;
			Point3D extensionLine1StartPoint_;
			Point3D extensionLine2StartPoint_;
			bool hasLeader_;
			bool isPartial_;
			Point3D leaderPoint1_;
			Point3D leaderPoint2_;
			double startAngle_;
		}

		/// <summary>
		/// Diameter dimension.
		/// </summary>
		public partial class Diametric : DxfDimension
		{
			/// <summary>
			/// Gets or sets the arc line intersection point1.
			/// </summary>
			public Point3D ArcLineIntersectionPoint1
			{
				get => arcLineIntersectionPoint1_;
				set => arcLineIntersectionPoint1_ = value;
			}

			/// <summary>
			/// Gets or sets the arc line intersection point2.
			/// </summary>
			public Point3D ArcLineIntersectionPoint2
			{
				get => arcLineIntersectionPoint2_;
				set => arcLineIntersectionPoint2_ = value;
			}

			/// <summary>
			/// Gets or sets the leader length.
			/// </summary>
			public double LeaderLength
			{
				get => leaderLength_;
				set => leaderLength_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbDiametricDimension";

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
				Diametric clone = (Diametric)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Diametric();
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
				Diametric other = (Diametric)from;
				arcLineIntersectionPoint1_ = other.arcLineIntersectionPoint1_;
				arcLineIntersectionPoint2_ = other.arcLineIntersectionPoint2_;
				leaderLength_ = other.leaderLength_;
			}

			Point3D arcLineIntersectionPoint1_;
			Point3D arcLineIntersectionPoint2_;
			double leaderLength_;
		}

		/// <summary>
		/// Ordinate dimension.
		/// </summary>
		public partial class Ordinate : DxfDimension
		{
			/// <summary>
			/// Gets or sets the feature position.
			/// </summary>
			public Point3D FeaturePosition
			{
				get => featurePosition_;
				set => featurePosition_ = value;
			}

			/// <summary>
			/// Gets or sets the leader end point.
			/// </summary>
			public Point3D LeaderEndPoint
			{
				get => leaderEndPoint_;
				set => leaderEndPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the show x.
			/// </summary>
			public bool ShowX
			{
				get => showX_;
				set => showX_ = value;
			}

			/// <summary>
			/// Gets or sets the ucs origin.
			/// </summary>
			public Point3D UcsOrigin
			{
				get => ucsOrigin_;
				set => ucsOrigin_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbOrdinateDimension";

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
				Ordinate clone = (Ordinate)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Ordinate();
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
				Ordinate other = (Ordinate)from;
				featurePosition_ = other.featurePosition_;
				leaderEndPoint_ = other.leaderEndPoint_;
				showX_ = other.showX_;
				ucsOrigin_ = other.ucsOrigin_;
			}

			Point3D featurePosition_;
			Point3D leaderEndPoint_;
			bool showX_;
			Point3D ucsOrigin_;
		}

		/// <summary>
		/// Radius dimension.
		/// </summary>
		public partial class Radial : DxfDimension
		{
			/// <summary>
			/// Gets or sets the arc line intersection point.
			/// </summary>
			public Point3D ArcLineIntersectionPoint
			{
				get => arcLineIntersectionPoint_;
				set => arcLineIntersectionPoint_ = value;
			}

			/// <summary>
			/// Gets or sets the center.
			/// </summary>
			public Point3D Center
			{
				get => center_;
				set => center_ = value;
			}

			/// <summary>
			/// Gets or sets the leader length.
			/// </summary>
			public double LeaderLength
			{
				get => leaderLength_;
				set => leaderLength_ = value;
			}

			/// <summary>
			/// The entity type name.
			/// </summary>
			public override string EntityType => "DIMENSION";

			/// <summary>
			/// The subclass marker.
			/// </summary>
			public override string AcClass => "AcDbRadialDimension";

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
				Radial clone = (Radial)cloneContext.GetExistingClone( this );
				if ( clone == null )
				{
					clone = new Radial();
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
				Radial other = (Radial)from;
				arcLineIntersectionPoint_ = other.arcLineIntersectionPoint_;
				center_ = other.center_;
				leaderLength_ = other.leaderLength_;
			}

			Point3D arcLineIntersectionPoint_;
			Point3D center_;
			double leaderLength_;
		}

		/// <summary>
		/// Gets or sets the attachment point.
		/// </summary>
		public AttachmentPoint AttachmentPoint
		{
			get => attachmentPoint_;
			set => attachmentPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the block.
		/// </summary>
		public DxfBlock Block
		{
			get => block_;
			set => block_ = value;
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
		/// Gets or sets the dimension version.
		/// </summary>
		public byte DimensionVersion
		{
			get => dimensionVersion_;
			set => dimensionVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the has text rotation.
		/// </summary>
		public bool HasTextRotation
		{
			get => hasTextRotation_;
			set => hasTextRotation_ = value;
		}

		/// <summary>
		/// Gets or sets the horizontal direction.
		/// </summary>
		public double HorizontalDirection
		{
			get => horizontalDirection_;
			set => horizontalDirection_ = value;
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
		/// Gets or sets the insertion point wcs.
		/// </summary>
		public Point3D InsertionPointWcs
		{
			get => insertionPointWcs_;
			set => insertionPointWcs_ = value;
		}

		/// <summary>
		/// Gets or sets the insertion rotation.
		/// </summary>
		public double InsertionRotation
		{
			get => insertionRotation_;
			set => insertionRotation_ = value;
		}

		/// <summary>
		/// Gets or sets the insertion scale factor.
		/// </summary>
		public Vector3D InsertionScaleFactor
		{
			get => insertionScaleFactor_;
			set => insertionScaleFactor_ = value;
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
		/// Gets or sets the measurement.
		/// </summary>
		public double Measurement
		{
			get => measurement_;
			set => measurement_ = value;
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
		/// Gets or sets the text middle point.
		/// </summary>
		public Point3D TextMiddlePoint
		{
			get => textMiddlePoint_;
			set => textMiddlePoint_ = value;
		}

		/// <summary>
		/// Gets or sets the text rotation.
		/// </summary>
		public double TextRotation
		{
			get => textRotation_;
			set => textRotation_ = value;
		}

		/// <summary>
		/// Gets or sets the use text middle point.
		/// </summary>
		public bool UseTextMiddlePoint
		{
			get => useTextMiddlePoint_;
			set => useTextMiddlePoint_ = value;
		}

		/// <summary>
		/// Gets or sets the version number.
		/// </summary>
		public byte VersionNumber
		{
			get => versionNumber_;
			set => versionNumber_ = value;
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
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfDimension other = (DxfDimension)from;
			attachmentPoint_ = other.attachmentPoint_;
			block_ = other.block_;
			dimensionStyle_ = other.dimensionStyle_;
			dimensionStyleOverrides_ = other.dimensionStyleOverrides_;
			dimensionVersion_ = other.dimensionVersion_;
			hasTextRotation_ = other.hasTextRotation_;
			horizontalDirection_ = other.horizontalDirection_;
			insertionPoint_ = other.insertionPoint_;
			insertionPointWcs_ = other.insertionPointWcs_;
			insertionRotation_ = other.insertionRotation_;
			insertionScaleFactor_ = other.insertionScaleFactor_;
			lineSpacingFactor_ = other.lineSpacingFactor_;
			lineSpacingStyle_ = other.lineSpacingStyle_;
			measurement_ = other.measurement_;
			text_ = other.text_;
			textMiddlePoint_ = other.textMiddlePoint_;
			textRotation_ = other.textRotation_;
			useTextMiddlePoint_ = other.useTextMiddlePoint_;
			versionNumber_ = other.versionNumber_;
			zAxis_ = other.zAxis_;
		}

		AttachmentPoint attachmentPoint_;
		DxfBlock block_;
		DxfDimensionStyle dimensionStyle_;
		DxfDimensionStyleOverrides dimensionStyleOverrides_;
		byte dimensionVersion_;
		bool hasTextRotation_;
		double horizontalDirection_;
		Point3D insertionPoint_;
		Point3D insertionPointWcs_;
		double insertionRotation_;
		Vector3D insertionScaleFactor_ = new Vector3D( 1, 1, 1 );
		double lineSpacingFactor_;
		LineSpacingStyle lineSpacingStyle_;
		double measurement_;
		string text_;
		Point3D textMiddlePoint_;
		double textRotation_;
		bool useTextMiddlePoint_;
		byte versionNumber_;
		Vector3D zAxis_ = Vector3D.ZAxis;
	}
}
