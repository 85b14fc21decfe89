/*
 * Represents a helix as a spline entity: helix parameters (axis base point, start point, axis
 * vector, end radius, turn count, turn height, direction, constraint type) are kept in private
 * fields, and RegenerateSplineRepresentation rebuilds the inherited control points, weights and
 * knots from them as a rational quadratic spline made of circular-arc segments. TransformMe maps
 * those parameters through a matrix and can push an undo command built from a HelixSnapshot of the
 * old values and a HelixChangeSet of the new ones. The same fields are read and written for DXF,
 * by group codes, and for DWG, in a fixed binary order that the reader and writer must share.
 * CopyFrom copies every field so clones keep the full helix definition.
 */
using System;
using QUAVIRA.Actions;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Helix entity.
	/// </summary>
	public class DxfHelix : DxfSpline
	{
		#region Creation

		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfHelix()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfHelix( Point3D axisBasePoint, Point3D startPoint, Vector3D axisVector, double radius,
			double turnCount, double turnHeight, bool isCounterClockwise,
			HelixConstrainType constrainType = HelixConstrainType.ConstrainTurns )
		{
			// Only the helix fields are set here; the inherited spline lists stay empty until
			// RegenerateSplineRepresentation is called.
			axisBasePoint_ = axisBasePoint;
			startPoint_ = startPoint;
			axisVector_ = axisVector;
			radius_ = radius;
			turnCount_ = turnCount;
			turnHeight_ = turnHeight;
			isCounterClockwise_ = isCounterClockwise;
			constrainType_ = constrainType;
		}

		#endregion

		#region Data

		/// <summary>
		/// Major release number.
		/// </summary>
		public int MajorReleaseNumber
		{
			get => majorReleaseNumber_;
			set => majorReleaseNumber_ = value;
		}

		/// <summary>
		/// Maintenance release number.
		/// </summary>
		public int MaintenanceReleaseNumber
		{
			get => maintenanceReleaseNumber_;
			set => maintenanceReleaseNumber_ = value;
		}

		/// <summary>
		/// Axis base point.
		/// </summary>
		public Point3D AxisBasePoint
		{
			get => axisBasePoint_;
			set => axisBasePoint_ = value;
		}

		/// <summary>
		/// Start point.
		/// </summary>
		public Point3D StartPoint
		{
			get => startPoint_;
			set => startPoint_ = value;
		}

		/// <summary>
		/// Axis vector.
		/// </summary>
		public Vector3D AxisVector
		{
			get => axisVector_;
			set => axisVector_ = value;
		}

		/// <summary>
		/// Radius.
		/// </summary>
		public double Radius
		{
			get => radius_;
			set => radius_ = value;
		}

		/// <summary>
		/// TurnCount.
		/// </summary>
		public double TurnCount
		{
			get => turnCount_;
			set => turnCount_ = value;
		}

		/// <summary>
		/// TurnHeight.
		/// </summary>
		public double TurnHeight
		{
			get => turnHeight_;
			set => turnHeight_ = value;
		}

		/// <summary>
		/// IsCounterClockwise.
		/// </summary>
		public bool IsCounterClockwise
		{
			get => isCounterClockwise_;
			set => isCounterClockwise_ = value;
		}

		/// <summary>
		/// ConstrainType.
		/// </summary>
		public HelixConstrainType ConstrainType
		{
			get => constrainType_;
			set => constrainType_ = value;
		}

		#endregion

		/// <summary>
		/// Regenerates the spline based on its helix specific properties.
		/// </summary>
		public void RegenerateSplineRepresentation()
		{
			// The spline is rebuilt from scratch, so the existing lists are emptied first; Weights
			// runs parallel to ControlPoints, one entry per point.
			ControlPoints.Clear();
			Weights.Clear();
			Knots.Clear();

			// Degree 2 with rational weights lets each segment be an exact circular arc, with
			// radius and height varied along it.
			Degree = 2;
			Closed = false;
			Rational = true;

			// Use rational spline to represent arcs.

			Matrix4D toWorld = Transformation4D.Translation( (Vector3D)axisBasePoint_ ) * DxfUtil.GetToWCSTransform( axisVector_ );
			Matrix4D fromWorld = toWorld.GetInverse();
			Point3D startCenter = fromWorld.Transform( startPoint_ );
			double startAngle = System.Math.Atan2( startCenter.Y, startCenter.X );
			// Counterclockwise helices sweep positive angles and clockwise ones negative; for
			// example 1.5 turns clockwise gives endAngle = startAngle - 3π.
			double endAngle = startAngle +
				( isCounterClockwise_ ? 1 : -1 ) * turnCount_ * 2 * System.Math.PI;
		
			// Per turn, use 3 segments.

			double angleSweep = endAngle - startAngle;
			// Rounds up to three segments per full turn so that no segment spans more than 120
			// degrees; for example 1.5 turns sweep 3π, giving ceil(4.5) = 5 segments of 108
			// degrees each.
			int segmentCount = ( int )System.Math.Ceiling( System.Math.Abs( angleSweep ) * 3 / ( 2 * System.Math.PI ) );
			double segmentAngle = angleSweep / segmentCount;
			// sin((π - θ)/2) equals cos(θ/2), the standard middle weight of a quadratic rational
			// arc with sweep θ; 120 degrees gives 0.5 and 108 degrees about 0.588.
			double weight = System.Math.Sin( 0.5 * ( System.Math.PI - System.Math.Abs( segmentAngle ) ) );
			// The middle control point sits at radius / weight, where the tangents at the two
			// segment ends meet, so the weighted curve still passes at the intended radius.
			double invWeight = 1 / weight;
			// The start radius is the length of the start point's local vector, so the helix can
			// taper linearly from it to radius_ over the segments.
			double startRadius = ( (Vector3D)startCenter ).GetLength();
			double endRadius = radius_;
			double radiusStep = (endRadius - startRadius) / segmentCount;
			double startHeight = 0;
			// Height is measured along the local Z axis from 0 at the start to turnCount ×
			// turnHeight at the end, rising evenly per segment.
			double endHeight = turnHeight_ * turnCount_;
			double heightStep = (endHeight - startHeight) / segmentCount;

			double radius = startRadius;
			double height = startHeight;
			// First on-curve point, weight 1, at the start angle.
			AddPoint( toWorld.TransformTo4D( (Point3D)( radius * Vector3D.FromAngle( startAngle ) + new Vector3D( 0, 0, height ) ) ) );

			radius = startRadius + 0.5 * radiusStep;
			height = startHeight + 0.5 * heightStep;
			// Middle control point of the first segment: half a step in angle, radius and height,
			// pushed out by invWeight and stored with the arc weight.
			AddPoint( toWorld.Transform( Vector4D.FromWeightedEuclidean( (Point3D)( ( radius * invWeight ) *
				Vector3D.FromAngle( startAngle + 0.5 * segmentAngle ) + new Vector3D( 0, 0, height ) ), weight ) ) );

			// Each interior boundary adds an on-curve joint point plus the next segment's middle
			// point, so the total is 2 × segmentCount + 1 control points.
			for ( int segmentIndex = 1; segmentIndex < segmentCount; ++segmentIndex )
			{
				radius = startRadius + segmentIndex * radiusStep;
				height = startHeight + segmentIndex * heightStep;
				AddPoint( toWorld.TransformTo4D( (Point3D)( radius * Vector3D.FromAngle(
					startAngle + segmentIndex * segmentAngle ) + new Vector3D( 0, 0, height ) ) ) );

				radius = startRadius + ( segmentIndex + 0.5 ) * radiusStep;
				height = startHeight + ( segmentIndex + 0.5 ) * heightStep;
				AddPoint( toWorld.Transform( Vector4D.FromWeightedEuclidean( (Point3D)( ( radius * invWeight ) *
					Vector3D.FromAngle( startAngle + ( segmentIndex + 0.5 ) * segmentAngle ) +
					new Vector3D( 0, 0, height ) ), weight ) ) );
			}

			radius = endRadius;
			height = endHeight;
			// The last point uses endRadius and endHeight directly rather than accumulated steps,
			// so it lands exactly at radius_ and full height.
			AddPoint( toWorld.TransformTo4D( (Point3D)( radius * Vector3D.FromAngle( endAngle ) + new Vector3D( 0, 0, height ) ) ) );

			// Knots clamp both ends with three equal values and double every interior knot, giving
			// 2 × segmentCount + 4 knots, which equals control points plus degree plus one; for
			// two segments the vector is 0,0,0,1,1,2,2,2.
			double knot = 0;
			for ( int knotIndex = 0; knotIndex < 3; ++knotIndex )
				Knots.Add( knot );
			++knot;
			for ( int segmentIndex = 1; segmentIndex < segmentCount; ++segmentIndex, ++knot )
			{
				// A doubled knot makes the curve pass through the joint point, so each segment is
				// its own independent arc.
				Knots.Add( knot );
				Knots.Add( knot );
			}
			for ( int knotIndex = 0; knotIndex < 3; ++knotIndex )
				Knots.Add( knot );
		}

		/// <summary>
		/// Splits a homogeneous point into its Point3D conversion and its W component, keeping
		/// ControlPoints and Weights the same length.
		/// </summary>
		void AddPoint( Vector4D point )
		{
			ControlPoints.Add( (Point3D)point );
			Weights.Add( point.W );
		}

		#region IGraphTransformable Members

		/// <summary>
		/// Transforms me with the given matrix.
		/// </summary>
		/// <param name="config"> Describes how the entity's attached entities should be processed. </param>
		/// <param name="matrix"> Transformation matrix. </param>
		public override void TransformMe( TransformConfig config, Matrix4D matrix )
		{
			// Delegates with a null undo group, so no undo command is recorded.
			TransformMe( config, matrix, null );
		}

		/// <summary>
		/// Transforms me with the given matrix.
		/// </summary>
		/// <param name="config"> Describes how the entity's attached entities should be processed. </param>
		/// <param name="matrix"> Transformation matrix. </param>
		/// <param name="undoGroup"> <see cref="CommandGroup"/> to add undo operation to or <c>null</c> if no undo should be added. </param>
		public override void TransformMe( TransformConfig config, Matrix4D matrix, CommandGroup undoGroup )
		{
			// The old values are captured before any field is overwritten so RestoreState can put
			// them back; turnCount_ is not changed by the transform and so is not captured.
			HelixSnapshot oldData = new HelixSnapshot();
			oldData.owner = this;
			oldData.oldAxisOrigin = axisBasePoint_;
			oldData.oldStartLocation = startPoint_;
			oldData.oldAxisDirection = axisVector_;
			oldData.oldRadius = radius_;
			oldData.oldPitch = turnHeight_;

			// Top of the axis, at turnCount × turnHeight along the unit axis from the base point;
			// it is transformed below to derive the new turn height.
			Point3D endPoint = axisBasePoint_ + axisVector_.GetUnit() * turnCount_ * turnHeight_;

			oldData.oldCounterClockwise = isCounterClockwise_;

			axisBasePoint_ = matrix.Transform( axisBasePoint_ );
			startPoint_ = matrix.Transform( startPoint_ );
			// The axis is stored as a unit vector, so any scale in the matrix is read from the old
			// axis direction on the next line instead.
			axisVector_ = matrix.Transform( axisVector_ ).GetUnit();
			// The radius is scaled by how much the matrix stretches the old axis direction; for
			// example, a uniform scale of 2 doubles the radius.
			radius_ = radius_ * matrix.Transform( oldData.oldAxisDirection ).GetLength() / oldData.oldAxisDirection.GetLength();
			// Uses axisBasePoint_ after it was transformed above, so the new height vector runs
			// from the new base to the transformed axis top; swapping the order would mix old and
			// new coordinates.
			Vector3D oldHeightVector = matrix.Transform( endPoint ) - axisBasePoint_;
			turnHeight_ = oldHeightVector.GetLength() / TurnCount;
			// A negative determinant means the matrix mirrors space, which reverses the winding
			// direction of the helix.
			if ( matrix.GetDeterminant() < 0 )
				isCounterClockwise_ = !isCounterClockwise_;

			if ( undoGroup != null )
			{
				HelixChangeSet newData = new HelixChangeSet();
				newData.snapshot = oldData;
				newData.newAxisOrigin = axisBasePoint_;
				newData.newStartLocation = startPoint_;
				newData.newAxisDirection = axisVector_;
				newData.newRadius = radius_;
				newData.newPitch = turnHeight_;
				newData.newCounterClockwise = isCounterClockwise_;

				// The command stores ApplyState from the change set and RestoreState from the
				// snapshot, which both write directly into this helix's fields.
				undoGroup.UndoStack.Push( new Command( this,
					new Action( newData.ApplyState ),
					new Action( newData.snapshot.RestoreState ) ) );
			}
		}

		#endregion

		#region DxfEntity Members

		/// <summary>
		/// This entities type name.
		/// </summary>
		public override string EntityType
		{
			get { return StringLookup.GetString( 36961 ); }
		}

		/// <summary>
		/// Returns the AcClass for this entity type.
		/// </summary>
		public override string AcClass
		{
			get { return StringLookup.GetString( 36971 ); }
		}

		/// <summary>
		/// Uses <paramref name="visitor"/> to visit this entity.
		/// </summary>
		/// <param name="visitor"> The <see cref="IEntityVisitor"/> to accept. </param>
		public override void Accept( IEntityVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		/// <param name="cloneContext">
		/// <see cref="CloneContext"/> used to facilitate the cloning. Keeps track of what objects have already been
		/// cloned and makes sure entities are cloned in the proper layout.
		/// </param>
		/// <returns> A deep copy of this object. </returns>
		/// <exclude />
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			// Reusing an already-registered clone keeps shared references pointing at a single
			// copy.
			DxfHelix clonedEntity = (DxfHelix)cloneContext.GetExistingClone( this );
			if ( clonedEntity == null )
			{
				clonedEntity = new DxfHelix( );
				// The clone is registered before CopyFrom so that references reached while copying
				// resolve to this same object.
				cloneContext.RegisterClone( this, clonedEntity );

				clonedEntity.CopyFrom( this, cloneContext );
			}
			return clonedEntity;
		}

		/// <summary>
		/// Copies the given other object to me.
		/// </summary>
		/// <param name="from"> Object to copy from. </param>
		/// <param name="cloneContext">
		/// <see cref="CloneContext"/> used to facilitate the cloning. Keeps track of what objects have already been
		/// cloned and makes sure entities are cloned in the proper layout.
		/// </param>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			// The base copy brings over the spline data; the helix fields follow.
			base.CopyFrom( from, cloneContext );

			DxfHelix helix = (DxfHelix)from;
			majorReleaseNumber_ = helix.majorReleaseNumber_;
			maintenanceReleaseNumber_ = helix.maintenanceReleaseNumber_;
			axisBasePoint_ = helix.axisBasePoint_;
			startPoint_ = helix.startPoint_;
			axisVector_ = helix.axisVector_;
			radius_ = helix.radius_;
			turnCount_ = helix.turnCount_;
			turnHeight_ = helix.turnHeight_;
			isCounterClockwise_ = helix.isCounterClockwise_;
			constrainType_ = helix.constrainType_;
		}

		#endregion

		#region DxfEntity Overrides

		/// <summary>
		/// Tests whether this entity can be written in the given subset of the DXF format.
		/// </summary>
		/// <param name="model"> Model for which to test whether we can write in this subset. </param>
		/// <returns> <c>true</c> if entity applies to the given subset. </returns>
		internal override bool IsAvailableInAcad2007( DxfModel model )
		{
			// Compares the numeric values of the version enums, so any version at or after Dxf21
			// qualifies.
			return ( int )model.Header.AcadVersion >= ( int )DxfVersion.Dxf21;
		}

		internal override short GetObjectTypeCode( DxfWriter2 writer )
		{
			return writer.HandleRegistry.GetClassNumber( this );
		}

		internal override DxfClass GetOrAddClass( DxfModel model )
		{
			// Reuses an existing class with the same DXF name and adds a new one only when none is
			// found.
			return model.Classes.GetClassWithDxfName( StringLookup.GetString( 36945 ) ) ??
				model.Classes.AddClass( StringLookup.GetString( 36955 ), StringLookup.GetString( 36945 ), DwgVersion.Dwg1021Beta, 0, ProxyFlags.EntityCompleteShapeIs3DSolidBR );
		}

		internal override void ReadDxfData( DxfReader reader, HandledObjectBuilder builder )
		{
			// Group code 0 begins the next entity, so reading stops there.
			while ( reader.CurrentToken.GroupCode != 0 )
			{
				// Group 100 tokens are subclass markers: the helix marker is handed to
				// ReadAcDbHelix, two other markers go to ReadSubEntity, and any other marker is
				// skipped.
				if ( reader.CurrentToken.GroupCode == 100 )
				{
					string value = (string)reader.CurrentToken.Value;
					if ( value == StringLookup.GetString( 36929 ) )
						ReadAcDbHelix( reader, builder );
					else if ( value == StringLookup.GetString( 36919 ) )
						reader.ReadSubEntity( (EntityBuilder)builder );
					else if ( value == StringLookup.GetString( 36924 ) )
						reader.ReadSubEntity( (EntityBuilder)builder );
					else
						reader.Read();
				}
				else if ( !ReadCommonGroup( reader, builder ) )
					reader.Read();
			}
		}

		void ReadAcDbHelix( DxfReader reader, HandledObjectBuilder builder )
		{
			// The current token must be the helix subclass marker; it is consumed before the field
			// groups are read.
			reader.ExpectString( AcClass );
			reader.Read();

			// Tokens that ReadSubclassData does not consume are skipped one by one, so the loop
			// cannot stall on an unknown group.
			while ( !reader.TryMatchString( AcClass ) )
				if ( !ReadSubclassData( reader, builder ) )
					reader.Read();
		}

		/// <summary>
		/// Returns true when the token was consumed, either as a helix field here or by
		/// ReadCommonGroup in the default case.
		/// </summary>
		bool ReadSubclassData( DxfReader reader, HandledObjectBuilder builder )
		{
			switch ( reader.CurrentToken.GroupCode )
			{
				case 90:
					majorReleaseNumber_ = (int)reader.CurrentToken.Value;
					break;
				case 91:
					maintenanceReleaseNumber_ = (int)reader.CurrentToken.Value;
					break;
				// Points arrive as separate X, Y and Z groups, for example 10, 20 and 30; each
				// case replaces one coordinate and keeps the other two.
				case 10:
					axisBasePoint_ = new Point3D( (double)reader.CurrentToken.Value, axisBasePoint_.Y, axisBasePoint_.Z );
					break;
				case 20:
					axisBasePoint_ = new Point3D( axisBasePoint_.X, (double)reader.CurrentToken.Value, axisBasePoint_.Z );
					break;
				case 30:
					axisBasePoint_ = new Point3D( axisBasePoint_.X, axisBasePoint_.Y, (double)reader.CurrentToken.Value );
					break;
				case 11:
					startPoint_ = new Point3D( (double)reader.CurrentToken.Value, startPoint_.Y, startPoint_.Z );
					break;
				case 21:
					startPoint_ = new Point3D( startPoint_.X, (double)reader.CurrentToken.Value, startPoint_.Z );
					break;
				case 31:
					startPoint_ = new Point3D( startPoint_.X, startPoint_.Y, (double)reader.CurrentToken.Value );
					break;
				case 12:
					axisVector_ = new Vector3D( (double)reader.CurrentToken.Value, axisVector_.Y, axisVector_.Z );
					break;
				case 22:
					axisVector_ = new Vector3D( axisVector_.X, (double)reader.CurrentToken.Value, axisVector_.Z );
					break;
				case 32:
					axisVector_ = new Vector3D( axisVector_.X, axisVector_.Y, (double)reader.CurrentToken.Value );
					break;
				case 40:
					radius_ = (double)reader.CurrentToken.Value;
					break;
				case 41:
					turnCount_ = (double)reader.CurrentToken.Value;
					break;
				case 42:
					turnHeight_ = (double)reader.CurrentToken.Value;
					break;
				case 290:
					isCounterClockwise_ = ( bool )reader.CurrentToken.Value;
					break;
				case 280:
					// The byte value from group 280 is converted to the constraint enum, mirroring
					// the byte written by WriteDxfData.
					constrainType_ = ( HelixConstrainType ) ( byte )reader.CurrentToken.Value;
					break;
				default:
					return ReadCommonGroup( reader, builder );
			}
			// Only handled cases reach this line, which advances past the consumed token.
			reader.Read();
			return true;
		}

		internal override void WriteDxfData( DxfWriter writer )
		{
			// When the target header does not support these entities, the helix is counted as
			// unsupported and nothing is written.
			if ( !writer.Model.Header.SupportsAcad2007Entities )
			{
				writer.CountUnsupportedObject( EntityType );
				return;
			}

			base.WriteDxfData( writer );

			// The subclass marker must precede the helix groups, since ReadDxfData dispatches on
			// it to ReadAcDbHelix.
			writer.WriteValue( 100, AcClass );

			writer.WriteValue( 90, majorReleaseNumber_ );
			writer.WriteValue( 91, maintenanceReleaseNumber_ );
			writer.WritePoint3D( 10, axisBasePoint_ );
			writer.WritePoint3D( 11, startPoint_ );
			writer.WriteVector3D( 12, axisVector_ );
			writer.WriteValue( 40, radius_ );
			writer.WriteValue( 41, turnCount_ );
			writer.WriteValue( 42, turnHeight_ );
			writer.WriteValue( 290, isCounterClockwise_ );
			writer.WriteValue( 280, (byte)constrainType_ );
		}

		#endregion

		/// <summary>
		/// The field order must match WriteDwgData exactly, because the binary stream carries no
		/// field tags.
		/// </summary>
		internal override void ReadDwgData( DwgEntityReader reader, HandledObjectBuilder builder )
		{
			base.ReadDwgData( reader, builder );
			majorReleaseNumber_ = reader.CurrentStream.ReadBitLong();
			maintenanceReleaseNumber_ = reader.CurrentStream.ReadBitLong();
			axisBasePoint_ = reader.CurrentStream.ReadPoint3D();
			startPoint_ = reader.CurrentStream.ReadPoint3D();
			axisVector_ = reader.CurrentStream.ReadVector3D();
			radius_ = reader.CurrentStream.ReadBitDouble();
			turnCount_ = reader.CurrentStream.ReadBitDouble();
			turnHeight_ = reader.CurrentStream.ReadBitDouble();
			isCounterClockwise_ = reader.CurrentStream.ReadBit();
			constrainType_ = ( HelixConstrainType)reader.CurrentStream.ReadByte();
		}

		/// <summary>
		/// Writes the helix fields after the base entity data in the same order that ReadDwgData
		/// reads them.
		/// </summary>
		internal override void WriteDwgData( DwgEntityWriter writer, bool lookupHandles )
		{
			base.WriteDwgData( writer, lookupHandles );
			writer.RecordWriter.WriteBitLong( majorReleaseNumber_ );
			writer.RecordWriter.WriteBitLong( maintenanceReleaseNumber_ );
			writer.RecordWriter.WriteBitPoint3D( axisBasePoint_ );
			writer.RecordWriter.WriteBitPoint3D( startPoint_ );
			writer.RecordWriter.WriteVector3D( axisVector_ );
			writer.RecordWriter.WriteBitDouble( radius_ );
			writer.RecordWriter.WriteBitDouble( turnCount_ );
			writer.RecordWriter.WriteBitDouble( turnHeight_ );
			writer.RecordWriter.WriteBit( isCounterClockwise_ );
			writer.RecordWriter.WriteByte( (byte)constrainType_ );
		}

		/// <summary>
		/// Release numbers default to 33 and 4 and are overwritten when a file is read.
		/// </summary>
		int majorReleaseNumber_ = 33;
		int maintenanceReleaseNumber_ = 4;
		Point3D axisBasePoint_;
		Point3D startPoint_;
		/// <summary>
		/// The axis defaults to the Z axis; for a new helix the local frame then matches the world
		/// frame apart from the translation.
		/// </summary>
		Vector3D axisVector_ = Vector3D.ZAxis;
		double radius_;
		double turnCount_;
		double turnHeight_;
		bool isCounterClockwise_;
		HelixConstrainType constrainType_ = HelixConstrainType.ConstrainTurns;

		/// <summary>
		/// Holds the pre-transform values; RestoreState writes them straight back into the owning
		/// helix.
		/// </summary>
		sealed class HelixSnapshot
		{
			public DxfHelix owner;
			public Point3D oldAxisOrigin;
			public Point3D oldStartLocation;
			public Vector3D oldAxisDirection;
			public double oldRadius;
			public double oldPitch;
			public bool oldCounterClockwise;

			internal void RestoreState()
			{
				owner.axisBasePoint_ = oldAxisOrigin;
				owner.startPoint_ = oldStartLocation;
				owner.axisVector_ = oldAxisDirection;
				owner.radius_ = oldRadius;
				owner.turnHeight_ = oldPitch;
				owner.isCounterClockwise_ = oldCounterClockwise;
			}
		}

		/// <summary>
		/// Holds the post-transform values; ApplyState writes them into the owner it reaches
		/// through the snapshot.
		/// </summary>
		sealed class HelixChangeSet
		{
			public Point3D newAxisOrigin;
			public Point3D newStartLocation;
			public Vector3D newAxisDirection;
			public double newRadius;
			public double newPitch;
			public bool newCounterClockwise;
			public HelixSnapshot snapshot;

			internal void ApplyState()
			{
				snapshot.owner.axisBasePoint_ = newAxisOrigin;
				snapshot.owner.startPoint_ = newStartLocation;
				snapshot.owner.axisVector_ = newAxisDirection;
				snapshot.owner.radius_ = newRadius;
				snapshot.owner.turnHeight_ = newPitch;
				snapshot.owner.isCounterClockwise_ = newCounterClockwise;
			}
		}
	}
}
