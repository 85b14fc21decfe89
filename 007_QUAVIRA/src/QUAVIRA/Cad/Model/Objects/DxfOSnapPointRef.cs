/*
 * Reads, writes and clones one object snap reference: a snap type, a path to the main entity, a
 * near-geometry parameter, the snapped point, an optional intersection path and an optional
 * chained reference of the same kind. DXF input goes through ReadEntries, which hands each group
 * to ReadDxfValue until a group 1 or 0 appears, and WriteDxf emits the same groups in the same
 * order. ReadDwg and WriteDwg use a fixed field order, so each must mirror the other exactly.
 * Entity handles read from DXF are resolved later by the builder, which then appends the resolved
 * references to the paths. A chained reference is handled by calling the same methods recursively.
 */
using System;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// Represents the end point for the AssociativeObsnapX record in the ACAD_ASSOCOSNAPPOINTREF
	/// dictionary.
	/// </summary>
	public class DxfOSnapPointRef : IGraphCloneable
	{
		private OsnapType osnapType;
		/// <summary>
		/// Created at declaration, so both constructors and the DXF reader can add subentities to
		/// it at once; only FillClone replaces it.
		/// </summary>
		private DxfFullSubentityPath mainEntityPath = new DxfFullSubentityPath();
		private double nearOsnapGeometryParameter;
		private QUAVIRA.Math.Point3D osnapPoint;
		/// <summary>
		/// Null until a setter, ReadDxfValue or ReadDwg creates it; WriteDxf writes the
		/// intersection groups only when it is set.
		/// </summary>
		private DxfFullSubentityPath intersectionObjectPath;
		/// <summary>
		/// Next reference in a chain; each writer flags whether one is present (group 75 or a bit)
		/// before writing it.
		/// </summary>
		private DxfOSnapPointRef lastPointRef;

		#region Creation & Disposal

		/// <summary>
		/// Initializes a new instance of the <see cref="DxfOSnapPointRef"/> class.
		/// </summary>
		public DxfOSnapPointRef()
		{
		}

		/// <summary>
		/// Initialize a new instance of <see cref="DxfOSnapPointRef"/>.
		/// </summary>
		/// <param name="osnapType"></param>
		/// <param name="mainEntity"></param>
		/// <param name="nearOsnapGeometryParameter"></param>
		public DxfOSnapPointRef( OsnapType osnapType, DxfEntity mainEntity, double nearOsnapGeometryParameter )
		{
			this.osnapType = osnapType;
			this.mainEntityPath.Subentities.Add( new DxfObjectReference( mainEntity ) );
			// Without a subentity type argument, the main path is marked as a face.
			this.mainEntityPath.SubentType = SubentType.Face;
			this.nearOsnapGeometryParameter = nearOsnapGeometryParameter;
		}

		/// <summary>
		/// Initialize a new instance of <see cref="DxfOSnapPointRef"/>.
		/// </summary>
		/// <param name="osnapType"></param>
		/// <param name="mainEntity"></param>
		/// <param name="subentType"></param>
		/// <param name="nearOsnapGeometryParameter"></param>
		public DxfOSnapPointRef( OsnapType osnapType, DxfEntity mainEntity, SubentType subentType, double nearOsnapGeometryParameter )
		{
			this.osnapType = osnapType;
			this.mainEntityPath.Subentities.Add( new DxfObjectReference( mainEntity ) );
			this.mainEntityPath.SubentType = subentType;
			this.nearOsnapGeometryParameter = nearOsnapGeometryParameter;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Gets the main entity path.
		/// </summary>
		public DxfFullSubentityPath MainEntityPath { get { return mainEntityPath; } }

		/// <summary>
		/// Gets or sets the near OSNAP geometry parameter.
		/// </summary>
		public double NearOsnapGeometryParameter { get { return nearOsnapGeometryParameter; } set { nearOsnapGeometryParameter = value; } }

		/// <summary>
		/// Gets or sets the OSNAP point.
		/// </summary>
		public QUAVIRA.Math.Point3D OsnapPoint { get { return osnapPoint; } set { osnapPoint = value; } }

		/// <summary>
		/// Gets or sets the intersection object path.
		/// </summary>
		public DxfFullSubentityPath IntersectionObjectPath { get { return intersectionObjectPath; } set { intersectionObjectPath = value; } }

		/// <summary>
		/// Gets or sets the last point reference.
		/// </summary>
		public DxfOSnapPointRef LastPointRef { get { return lastPointRef; } set { lastPointRef = value; } }

		#endregion

		#region Io

		internal void ReadEntries( DxfReader reader, HandledObjectBuilder builder )
		{
			// Group 1 starts the next record name, such as a chained OSNAPPOINTREF, and group 0
			// starts the next object, so either one ends this record's groups.
			while ( reader.CurrentToken.GroupCode != 1 && reader.CurrentToken.GroupCode != 0 )
			{
				if ( !ReadDxfValue( reader, builder ) )
					reader.AdvanceToken();
			}
		}

		private bool ReadDxfValue( DxfReader reader, HandledObjectBuilder builder )
		{
			bool handled = false;
			// Unknown group codes fall to the default case and are skipped by the advance at the
			// end.
			switch ( reader.CurrentToken.GroupCode )
			{
				case 72:
					osnapType = (OsnapType)(short)reader.CurrentToken.Value;
					break;
				// The handle cannot be resolved yet; the builder calls the delegate once the
				// referenced object is known, and only then is the reference appended to the main
				// path.
				case 331:
					reader.Builder.AddReferenceResolution( (ulong)reader.CurrentToken.Value,
						delegate( DxfObjectReference r )
						{ this.mainEntityPath.Subentities.Add( r ); } );
					break;
				case 73:
					this.mainEntityPath.SubentType = (SubentType)(short)reader.CurrentToken.Value;
					break;
				case 91:
					this.mainEntityPath.GraphicsSystemMarker = (int)reader.CurrentToken.Value;
					break;
				case 301:
					this.mainEntityPath.Xrefs.Add( reader.CurrentToken.StringValue );
					break;
				case 40:
					this.nearOsnapGeometryParameter = (double)reader.CurrentToken.Value;
					break;
				// Groups 10, 20 and 30 each replace one coordinate and keep the other two, so
				// 10=1.5, 20=2, 30=0 yields (1.5, 2, 0) in any order.
				case 10:
					osnapPoint = new QUAVIRA.Math.Point3D( (double)reader.CurrentToken.Value, osnapPoint.Y, osnapPoint.Z );
					break;
				case 20:
					osnapPoint = new QUAVIRA.Math.Point3D( osnapPoint.X, (double)reader.CurrentToken.Value, osnapPoint.Z );
					break;
				case 30:
					osnapPoint = new QUAVIRA.Math.Point3D( osnapPoint.X, osnapPoint.Y, (double)reader.CurrentToken.Value );
					break;
				// Any of the groups 332, 74, 92 or 302 creates the intersection path the first
				// time it appears, so the path exists only if the file contains one of them.
				case 332:
					if ( this.intersectionObjectPath == null )
						this.intersectionObjectPath = new DxfFullSubentityPath();

					reader.Builder.AddReferenceResolution( (ulong)reader.CurrentToken.Value,
					delegate( DxfObjectReference r )
					{ this.intersectionObjectPath.Subentities.Add( r ); } );
					break;
				case 74:
					if ( this.intersectionObjectPath == null )
						this.intersectionObjectPath = new DxfFullSubentityPath();

					this.intersectionObjectPath.SubentType = (SubentType)(short)reader.CurrentToken.Value;
					break;
				case 92:
					if ( this.intersectionObjectPath == null )
						this.intersectionObjectPath = new DxfFullSubentityPath();

					this.intersectionObjectPath.GraphicsSystemMarker = (int)reader.CurrentToken.Value;
					break;
				case 302:
					if ( this.intersectionObjectPath == null )
						this.intersectionObjectPath = new DxfFullSubentityPath();

					this.intersectionObjectPath.Xrefs.Add( reader.CurrentToken.StringValue );
					break;
				// A nonzero flag means a chained record follows, which must start with group 1
				// "OSNAPPOINTREF"; the nested ReadEntries then consumes groups up to the next
				// group 1 or 0.
				case 75:
					if ( (short)reader.CurrentToken.Value != 0 )
					{
						reader.AdvanceToken();
						if ( reader.CurrentToken.GroupCode == 1 )
						{
							if ( string.Equals( (string)reader.CurrentToken.Value, "OSNAPPOINTREF", StringComparison.InvariantCultureIgnoreCase ) )
							{
								reader.AdvanceToken();
								this.lastPointRef = new DxfOSnapPointRef();
								this.lastPointRef.ReadEntries( reader, builder );
								// The recursive read already leaves the reader on the next unread
								// group, so marking the value handled skips the advance below.
								handled = true;
							}
						}
						// A nonzero flag that is not followed by the expected name stops the read
						// with an exception.
						if ( !handled )
							throw new Exception( "Bad OSNAPPOINTREF, unexpected value: " + reader.CurrentToken.GroupCode + ", " + reader.CurrentToken.Value );
					}
					break;
				default:
					break;
			}
			if ( !handled )
				reader.AdvanceToken();
			return true;
		}

		internal void WriteDxf( DxfWriter writer )
		{
			// The name leads each record, so a chained record written below reads back through the
			// group 75 branch of ReadDxfValue.
			writer.WriteValue( 1, "OSNAPPOINTREF" );
			writer.WriteValue( 72, (short)osnapType );
			foreach ( DxfObjectReference mainEntity in mainEntityPath.Subentities )
			{
				writer.WriteObjectReference( 331, mainEntity.Value );
			}
			writer.WriteValue( 73, (short)mainEntityPath.SubentType );
			writer.WriteValue( 91, mainEntityPath.GraphicsSystemMarker );
			foreach ( string xref in mainEntityPath.Xrefs )
			{
				writer.WriteValue( 301, xref );
			}
			writer.WriteValue( 40, nearOsnapGeometryParameter );
			writer.WritePoint3D( 10, osnapPoint );
			// Only a set intersection path is written, and reading creates one only when such
			// groups appear, so a null path stays null through a round trip.
			if ( intersectionObjectPath != null )
			{
				foreach ( DxfObjectReference intersectionObject in intersectionObjectPath.Subentities )
				{
					writer.WriteObjectReference( 332, intersectionObject.Value );
				}
				writer.WriteValue( 74, (short)intersectionObjectPath.SubentType );
				writer.WriteValue( 92, intersectionObjectPath.GraphicsSystemMarker );
				foreach ( string xref in intersectionObjectPath.Xrefs )
				{
					writer.WriteValue( 302, xref );
				}
			}
			// Written as 0 or 1 even when there is no chain, which matches the nonzero test in
			// ReadDxfValue.
			writer.WriteInt16( 75, (short)( lastPointRef != null ? 1 : 0 ) );
			if ( lastPointRef != null )
			{
				lastPointRef.WriteDxf( writer );
			}
		}

		internal void ReadDwg( DwgEntityReader reader, HandledObjectBuilder builder )
		{
			reader.CurrentStream.ResetShift();
			// The type name that WriteDwg puts before each record, the nested ones included.
			reader.CurrentStream.ReadTextString();
			this.osnapType = (OsnapType)reader.CurrentStream.ReadByte();
			mainEntityPath.ReadPath( reader, builder );
			this.nearOsnapGeometryParameter = reader.CurrentStream.ReadBitDouble();
			this.osnapPoint = reader.CurrentStream.ReadPoint3D();
			// No flag marks the intersection path; its presence is implied by the snap type. For
			// other types the field is left as it was, which is null on a fresh object.
			if ( osnapType == OsnapType.Intersection || osnapType == OsnapType.ApparentIntersection )
			{
				this.intersectionObjectPath = new DxfFullSubentityPath();
				intersectionObjectPath.ReadPath( reader, builder );
			}
			// The bit mirrors the flag written by WriteDwg; a set bit reads one more record
			// recursively, so a chain of three references reads three records.
			if ( reader.CurrentStream.ReadBit() )
			{
				lastPointRef = new DxfOSnapPointRef();
				lastPointRef.ReadDwg( reader, builder );
			}
		}

		internal void WriteDwg( DwgEntityWriter writer )
		{
			// ReadDwg reads this name back before the type byte.
			writer.RecordWriter.WriteString( "OSNAPPOINTREF" );
			writer.RecordWriter.WriteByte( (byte)osnapType );
			mainEntityPath.WritePath( writer );
			writer.RecordWriter.WriteBitDouble( nearOsnapGeometryParameter );
			writer.RecordWriter.WriteBitPoint3D( osnapPoint );
			// Decided by snap type, as ReadDwg does, so the binary stream stays in step: an
			// intersection type without a path writes an empty one, another type writes none.
			if ( osnapType == OsnapType.Intersection || osnapType == OsnapType.ApparentIntersection )
			{
				( intersectionObjectPath ?? new DxfFullSubentityPath() ).WritePath( writer );
			}
			// ReadDwg reads this back with ReadBit, and the chained record follows right after it.
			writer.RecordWriter.WriteBit( lastPointRef != null );
			if ( lastPointRef != null )
			{
				lastPointRef.WriteDwg( writer );
			}
		}

		#endregion

		#region IGraphCloneable Members

		/// <summary>
		/// Create a clone of this <see cref="DxfOSnapPointRef"/>.
		/// </summary>
		/// <param name="cloneContext"></param>
		/// <returns></returns>
		public IGraphCloneable Clone( CloneContext cloneContext )
		{
			// A clone already made in this context is reused, so a reference reached twice in one
			// graph gets a single copy.
			DxfOSnapPointRef clone = (DxfOSnapPointRef)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfOSnapPointRef();
				// Registered before FillClone runs, so a chain that leads back to this object
				// finds the clone instead of recursing without end.
				cloneContext.RegisterClone( this, clone );
				clone.FillClone( this, cloneContext );
			}
			return clone;
		}

		private void FillClone( DxfOSnapPointRef template, CloneContext cloneContext )
		{
			osnapType = template.osnapType;
			// The main path is cloned directly because every instance holds one; the intersection
			// path and the chained reference, either of which may be null, go through
			// cloneContext.Clone.
			mainEntityPath = (DxfFullSubentityPath)template.mainEntityPath.Clone( cloneContext );
			nearOsnapGeometryParameter = template.nearOsnapGeometryParameter;
			osnapPoint = template.osnapPoint;
			intersectionObjectPath = (DxfFullSubentityPath)cloneContext.Clone( template.intersectionObjectPath );
			lastPointRef = (DxfOSnapPointRef)cloneContext.Clone( template.lastPointRef );
		}

		#endregion
	}
}
