/*
 * Serializes a DxfModel to a text DXF stream, writing sections in fixed order: header, classes,
 * tables, blocks, entities, objects, optional data storage, then the end tag. The public static
 * Write overloads build one DxfWriter per call, and instance Write walks the sections in turn.
 * Each section helper writes its group codes and values through one TagWriter, so records come out
 * in call order. Some steps are skipped or added by version: either by comparing the DxfVersion
 * field, or by the model header's WritingAcadVersion, WritingAcad2000 and WritingAcad2007 flags.
 * The current-block fields tell WriteEntityCommon whether an entity belongs to paper space;
 * WriteBlock and WriteEntities set them before writing entities and clear them after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Text;
using DxfBlock = QUAVIRA.Cad.Model.Tables.DxfBlock;
using DxfLayer = QUAVIRA.Cad.Model.Tables.DxfLayer;
using DxfLayout = QUAVIRA.Cad.Model.Objects.DxfLayout;
using DxfLineType = QUAVIRA.Cad.Model.Tables.DxfLineType;
using DxfTextStyle = QUAVIRA.Cad.Model.Tables.DxfTextStyle;
using DxfUcs = QUAVIRA.Cad.Model.Tables.DxfUcs;
using DxfView = QUAVIRA.Cad.Model.Tables.DxfView;
using DxfVPort = QUAVIRA.Cad.Model.Tables.DxfVPort;

namespace QUAVIRA.Cad.IO
{
	public partial class DxfWriter
	{
		#region Construction and writing

		/// <summary>
		/// The model is read but never changed here, except that entities and tables are handed
		/// this writer so they can write their own records.
		/// </summary>
		private readonly DxfModel model;
		/// <summary>
		/// Copied once from the header's AcadVersion, so every version test in one run sees the
		/// same value.
		/// </summary>
		private readonly DxfVersion version;
		/// <summary>
		/// Every group code and value in the file passes through this writer; it is flushed only at
		/// the end of Write.
		/// </summary>
		private readonly TagWriter tagWriter;
		private readonly ExtendedDataVisitor options;
		/// <summary>
		/// The objects queued so far; each object is written once, from the OBJECTS section.
		/// </summary>
		private readonly HashSet<DxfObject> writtenObjects = new HashSet<DxfObject>();
		/// <summary>
		/// Holds objects waiting for the OBJECTS section; it is filled through QueueObject and
		/// drained by WriteObjectsSection.
		/// </summary>
		private readonly Queue<DxfObject> objectQueue = new Queue<DxfObject>();
		private readonly Dictionary<string, UnsupportedObject> unsupportedObjects = new Dictionary<string, UnsupportedObject>();
		/// <summary>
		/// Set only through SetCurrentBlock; both this field and inPaperSpace are reset to null and
		/// false once a block's or section's entities are done.
		/// </summary>
		private DxfBlock currentBlock;
		/// <summary>
		/// Read by WriteEntityCommon to decide whether an entity gets the paper-space flag under
		/// group code 67.
		/// </summary>
		private bool inPaperSpace;

		/// <summary>
		/// Prepares writing <paramref name="model"/> as a text DXF file to <paramref name="stream"/>,
		/// in the version its header names. Files of version 2007 on are UTF-8.
		/// </summary>
		public DxfWriter( Stream stream, DxfModel model )
		{
			this.model = model;
			version = model.Header.AcadVersion;
			// Versions from Dxf21 on use UTF-8 without a byte order mark; older versions use
			// Encodings.Default.
			Encoding encoding = version >= DxfVersion.Dxf21 ? new UTF8Encoding( false ) : Encodings.Default;
			// The StreamWriter is never disposed, which keeps the caller's stream open; Write must
			// therefore call Flush itself.
			tagWriter = new TextGroupWriter( new StreamWriter( stream, encoding ) );
			options = new ExtendedDataVisitor( this );
		}

		/// <summary>
		/// Writes <paramref name="model"/> to the file <paramref name="filename"/> as text DXF.
		/// </summary>
		public static void Write( string filename, DxfModel model )
		{
			// File.Create replaces any existing file, and the using block closes it once writing
			// is done.
			using ( Stream stream = File.Create( filename ) )
			{
				Write( stream, model );
			}
		}

		/// <summary>
		/// Writes <paramref name="model"/> to <paramref name="stream"/> as text DXF; the stream is
		/// flushed and left open.
		/// </summary>
		public static void Write( Stream stream, DxfModel model )
		{
			// A new instance is needed for each write because the queue, the written-object set
			// and the current-block fields are never reset.
			new DxfWriter( stream, model ).Write();
		}

		/// <summary>
		/// Writes the sections in file order: header, classes, tables, blocks, entities, then the
		/// objects that the written records refer to (from version 13 on), and the end of file.
		/// </summary>
		public void Write()
		{
			// The order matters: group codes here stand for values only by their position within
			// each section, so sections must not be reordered.
			WriteHeader();
			// The classes section is written only for Dxf13 and later.
			if ( version >= DxfVersion.Dxf13 )
			{
				WriteClasses();
			}
			WriteTables();
			WriteBlocks();
			WriteEntities();
			if ( version >= DxfVersion.Dxf13 )
			{
				// A null root dictionary is simply not queued; the objects section is still
				// written for Dxf13 and later.
				if ( model.DictionaryRoot != null )
				{
					QueueObject( model.DictionaryRoot );
				}
				WriteObjectsSection();
			}
			if ( version >= DxfVersion.Dxf27 )
			{
				// Data storage is written only for Dxf27 and later, after the objects section.
				WriteDataStorage();
			}
			// The final tag is written before Flush, so the buffered end of the file reaches the
			// stream.
			WriteTag( CommonGroupValues.ZeroCodeValue21 );
			tagWriter.Flush();
		}

		/// <summary>
		/// The model being written.
		/// </summary>
		public DxfModel Model
		{
			get { return model; }
		}

		/// <summary>
		/// The version written.
		/// </summary>
		public DxfVersion Version
		{
			get { return version; }
		}

		/// <summary>
		/// The header section: the version ($ACADVER) and the next free handle ($HANDSEED).
		/// </summary>
		private void WriteHeader()
		{
			// Only two header variables are written, the version name and the handle seed, each as
			// a code 9 name followed by its value.
			WriteTag( CommonGroupValues.ZeroCodeValue01 );
			WriteTag( CommonGroupValues.TwoCodeValue01 );
			WriteValue( 9, "$ACADVER" );
			WriteValue( 1, DxfUtil.GetAcadVersionName( version ) );
			// The handle seed is taken from the header as stored and is not recomputed from the
			// handles written below.
			WriteNamedULong( "$HANDSEED", 5, model.Header.HandleSeed );
			WriteTag( CommonGroupValues.ZeroCodeValue02 );
		}

		private static short ToInt16( bool value )
		{
			return value ? (short)1 : (short)0;
		}

		private static byte ToByte( bool value )
		{
			return value ? (byte)1 : (byte)0;
		}

		#endregion

		/// <summary>
		/// Each named helper below writes the variable name under code 9 and then the value under
		/// the code given. Points and vectors use 10, 20 and 30 for X, Y and Z.
		/// </summary>
		private void WriteNamedPoint3D(string codeValueName, Point3D point)
		{
			WriteValue(9, codeValueName);
			WriteValue(10, point.X);
			WriteValue(20, point.Y);
			WriteValue(30, point.Z);
		}

		private void WriteNamedVector3D(string codeValueName, Vector3D vector)
		{
			WriteValue(9, codeValueName);
			WriteValue(10, vector.X);
			WriteValue(20, vector.Y);
			WriteValue(30, vector.Z);
		}

		private void WriteNamedDouble(
			string codeValueName, int code, double value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		private void WriteNamedByte(
			string codeValueName, int code, byte value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		private void WriteNamedShort(string codeValueName, int code, short value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		private void WriteNamedBoolAsShort(
			string codeValueName, int code, bool value)
		{
			WriteValue(9, codeValueName);
			// The bool is written as a short, 1 for true and 0 for false.
			WriteValue(code, (short) (value ? 1 : 0));
		}

		private void WriteNamedBool(
			string codeValueName, int code, bool value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		private void WriteNamedInt(
			string codeValueName, int code, int value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		private void WriteNamedLong(
			string codeValueName, int code, long value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		private void WriteNamedULong(
			string codeValueName, int code, ulong value)
		{
			WriteValue(9, codeValueName);
			WriteValue(code, value);
		}

		/// <summary>
		/// When the object is null, both the name and the value are left out, so the variable is
		/// absent from the file.
		/// </summary>
		private void WriteNamedHandle(
			string codeValueName, int code, DxfHandledObject handledObject)
		{
			if (handledObject != null)
			{
				WriteValue(9, codeValueName);
				WriteValue(code, handledObject.Handle);
			}
		}

		/// <summary>
		/// Uses the same opening pair (ZeroCodeValue01 plus a TwoCodeValue) and closing
		/// ZeroCodeValue02 as every other section in this writer.
		/// </summary>
		private void WriteClasses()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue01);
			WriteTag(CommonGroupValues.TwoCodeValue02);
			foreach (DxfClass c in model.Classes)
			{
				WriteClass(c);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue02);
		}

		/// <summary>
		/// Each class record writes its names, then proxy flags for the target version, then two
		/// byte flags.
		/// </summary>
		private void WriteClass(DxfClass dxfClass)
		{
			WriteValue(0, StringLookup.GetString(102582));
			WriteValue(1, dxfClass.DxfName);
			WriteValue(2, dxfClass.CPlusPlusClassName);
			// Code 3 and code 91 are each written only when the matching header flag is set.
			if (model.Header.WritingAcadVersion)
				WriteValue(3, dxfClass.ApplicationName);
			WriteValue(90, (int) dxfClass.GetEffectiveProxyFlags(version));
			if (model.Header.WritingCurrentRewrittenClassVersion)
				WriteValue(91, 1);
			WriteBoolAsByte(280, dxfClass.WasAZombie);
			// The flag is 1 only when ItemClassId equals 0x01F2; any other id gives 0.
			WriteBoolAsByte(281, dxfClass.ItemClassId == 0x01F2);
		}

		/// <summary>
		/// Tables come out in a fixed order, each opened with ZeroCodeValue04 and closed with
		/// ZeroCodeValue08. Block records are added only when WritingAcadVersion is set.
		/// </summary>
		private void WriteTables()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue01);
			WriteTag(CommonGroupValues.TwoCodeValue03);

			WriteVPortsTable();
			WriteLineTypesTable();
			WriteLayersTable();
			WriteTextStylesTable();
			WriteViewsTable();
			WriteUcsTable();
			WriteAppIdsTable();
			WriteDimensionStylesTable();

			if (model.Header.WritingAcadVersion)
			{
				WriteBlockRecordsTable();
			}

			WriteTag(CommonGroupValues.ZeroCodeValue02);
		}

		/// <summary>
		/// The line type table is written even when the model has no line types, with a count of 0.
		/// </summary>
		private void WriteLineTypesTable()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102576));
			WriteHandledObject(model.LineTypeHandle);
			WriteSubclassMarker(StringLookup.GetString(102586));
			// Counts are cast to short, so a count above 32767 wraps to a negative number; 40000
			// would be written as -25536.
			WriteValue(70, (short) model.LineTypes.Count);
			foreach (DxfLineType lineType in model.LineTypes)
			{
				WriteLineType(lineType);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		/// <summary>
		/// Writes one line type record: handle, two subclass markers, name, flags and description,
		/// then the dash elements.
		/// </summary>
		private void WriteLineType(DxfLineType lineType)
		{
			WriteTag(CommonGroupValues.ZeroCodeValue06);
			WriteHandledObject(lineType);
			WriteSubclassMarker(StringLookup.GetString(102570));
			WriteSubclassMarker(StringLookup.GetString(102532));
			WriteValue(2, lineType.Name);
			WriteValue(70, (short) lineType.StandardFlags);
			WriteValue(3, lineType.Description);
			WriteValue(72, (short) 65);
			// With WritingAcadVersion set, each element gets its type and, if the type is
			// non-zero, its shape or text data. Otherwise only the element lengths are written.
			if (model.Header.WritingAcadVersion)
			{
				int ec = lineType.Elements.Count;
				WriteValue(73, (short) ec);
				WriteValue(40, lineType.TotalLength);
				for (int i = 0; i < ec; i++)
				{
					DxfLineType.Element element = lineType.Elements[i];
					WriteValue(49, element.Length);
					WriteValue(74, (short) element.ElementType);
					// An element of type 0 writes only its length and type and none of the shape
					// or text fields.
					if ((short) element.ElementType != 0)
					{
						// A shape writes its shape number under 75 and a text element writes 0. If
						// the element is neither, code 75 is left out.
						if (element.IsShape)
						{
							WriteValue(75, element.ShapeNumber);
						}
						else if (element.IsText)
						{
							WriteValue(75, (short) 0);
						}
						if (element.TextStyle == null)
						{
							// With no text style, a zero handle is written under 340, so the field
							// is still present.
							WriteValue(340, 0UL);
						}
						else
						{
							WriteObjectReference(340, element.TextStyle);
						}
						WriteValue(46, element.Scale);
						// Rotation is stored in radians and written in degrees; for example, π/2
						// becomes 90.
						WriteValue(50, element.Rotation * (180 / System.Math.PI));
						WriteValue(44, element.Offset.X);
						WriteValue(45, element.Offset.Y);
						if (!string.IsNullOrEmpty(element.Text))
						{
							// Text is written only when non-empty, under code 9 within the
							// element.
							WriteValue(9, element.Text);
						}
					}
				}
			}
			else
			{
				WriteValue(73, (short) lineType.Elements.Count);
				WriteValue(40, lineType.TotalLength);
				foreach (DxfLineType.Element element in lineType.Elements)
				{
					WriteValue(49, element.Length);
				}
			}
			// Extension data is written last, after all the record's own group codes.
			lineType.WriteExtensionData(this);
		}

		private void WriteLayersTable()
		{
			// Unlike the line type table, the layer table is left out entirely when there are no
			// layers.
			if (model.Layers.Count <= 0)
				return;

			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102524));
			WriteHandledObject(model.LayerHandle);
			WriteSubclassMarker(StringLookup.GetString(102502));
			WriteValue(70, (short) model.Layers.Count);
			foreach (DxfLayer layer in model.Layers)
			{
				// Each layer writes its own record through this writer.
				layer.WriteDxf(this);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteTextStylesTable()
		{
			// The text style table is also left out entirely when empty.
			if (model.TextStyles.Count <= 0)
				return;

			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102486));
			WriteHandledObject(model.TextStyleHandle);
			WriteSubclassMarker(StringLookup.GetString(102480));
			WriteValue(70, (short) model.TextStyles.Count);
			foreach (DxfTextStyle style in model.TextStyles)
			{
				WriteTextStyle(style);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteTextStyle(DxfTextStyle textStyle)
		{
			WriteTag(CommonGroupValues.ZeroCodeValue07);
			WriteHandledObject(textStyle);
			WriteSubclassMarker(StringLookup.GetString(102464));
			WriteSubclassMarker(StringLookup.GetString(102458));
			WriteValue(2, textStyle.Name);
			WriteValue(70, (short) textStyle.Flags);
			WriteValue(40, textStyle.FixedHeight);
			WriteValue(41, textStyle.WidthFactor);
			// ObliqueAngle is converted from radians to degrees; for example, π/12 becomes 15.
			WriteValue(50, textStyle.ObliqueAngle * (180 / System.Math.PI));
			WriteValue(71, textStyle.TextGenerationFlags);
			WriteValue(42, textStyle.LastHeightUsed);
			// Empty or null font file names are left out rather than written as empty strings.
			if (!string.IsNullOrEmpty(textStyle.FontFilename))
			{
				WriteValue(3, textStyle.FontFilename);
			}
			if (!string.IsNullOrEmpty(textStyle.ShxBigFontFilename))
			{
				WriteValue(4, textStyle.ShxBigFontFilename);
			}
			textStyle.WriteExtensionData(this);
		}

		private void WriteUcsTable()
		{
			// The table is skipped only when it is empty and WritingAcadVersion is false; with the
			// flag set, an empty table is still written with a count of 0.
			if (model.UcsCollection.Count <= 0 &&
				!model.Header.WritingAcadVersion)
				return;

			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102417));
			WriteHandledObject(model.UcsHandle);
			WriteSubclassMarker(StringLookup.GetString(102429));
			WriteValue(70, (short) model.UcsCollection.Count);
			foreach (DxfUcs ucs in model.UcsCollection)
			{
				WriteUcs(ucs);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		/// <summary>
		/// Writes one UCS record: name, flags, origin and axes, and for 2000 output the elevation
		/// and the per-type origins.
		/// </summary>
		private void WriteUcs(DxfUcs ucs)
		{
			WriteTag(CommonGroupValues.ZeroCodeValue09);
			WriteHandledObject(ucs);
			WriteSubclassMarker(StringLookup.GetString(102413));
			WriteSubclassMarker(StringLookup.GetString(102887));
			WriteValue(2, ucs.Name);
			WriteValue(70, (short) ucs.StandardFlags);
			WritePoint3D(10, ucs.Origin);
			WriteVector3D(11, ucs.XAxis);
			WriteVector3D(12, ucs.YAxis);
			if (model.Header.WritingAcad2000)
			{
				WriteValue(79, (short) 0);
				WriteValue(146, ucs.Elevation);
				// Enum.GetValues gives every OrthographicType value in order. Only non-zero
				// relative origins are written, each as a 71 type and a 13 vector pair.
				foreach (OrthographicType orthoType in Enum.GetValues(typeof(OrthographicType)))
				{
					Vector3D vector = ucs.GetRelativeOrigin(orthoType);
					if (vector != Vector3D.Zero)
					{
						WriteValue(71, (short) orthoType);
						WriteVector3D(13, vector);
					}
				}
			}
			ucs.WriteExtensionData(this);
		}

		private void WriteViewsTable()
		{
			// Like the UCS table, this is skipped only when empty and WritingAcadVersion is false.
			if (model.Views.Count <= 0 && !model.Header.WritingAcadVersion)
				return;

			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102868));
			WriteHandledObject(model.ViewHandle);
			WriteSubclassMarker(StringLookup.GetString(102879));
			WriteValue(70, (short) model.Views.Count);
			foreach (DxfView view in model.Views)
			{
				WriteView(view);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteView(DxfView view)
		{
			WriteTag(CommonGroupValues.ZeroCodeValue10);
			WriteHandledObject(view);
			WriteSubclassMarker(StringLookup.GetString(102863));
			WriteSubclassMarker(StringLookup.GetString(102841));
			WriteValue(2, view.Name);
			WriteValue(70, (short) view.Flags);
			// Height is written under 40 and width under 41, so Size.Y comes before Size.X.
			WriteValue(40, view.Size.Y);
			WriteValue(41, view.Size.X);
			WritePoint2D(10, view.Center);
			WriteVector3D(11, view.Direction);
			WritePoint3D(12, view.Target);
			WriteValue(42, view.LensLength);
			WriteValue(43, view.FrontClippingPlane);
			WriteValue(44, view.BackClippingPlane);
			// TwistAngle goes from radians to degrees, just as the other angles do.
			WriteValue(50, view.TwistAngle * (180 / System.Math.PI));
			WriteValue(71, (short) view.ViewMode);
			if (model.Header.WritingAcad2000)
			{
				WriteValue(281, (byte) view.RenderMode);
				WriteValue(72, (short) (view.UcsPerView ? 1 : 0));
				WritePoint3D(110, view.Ucs.Origin);
				WriteVector3D(111, view.Ucs.XAxis);
				WriteVector3D(112, view.Ucs.YAxis);
				WriteValue(79, (short) view.UcsOrthographicType);
				WriteValue(146, view.Ucs.Elevation);
				// The UCS is referenced only when its handle is non-zero: under 345 when the
				// orthographic type is None, otherwise under 346.
				if (view.Ucs.Handle != 0UL)
				{
					if (view.UcsOrthographicType == OrthographicType.None)
						WriteObjectReference(345, view.Ucs);
					else
						WriteObjectReference(346, view.Ucs);
				}
			}
			// The visual style and sun are referenced only when set; the lighting fields are
			// written for every 2007 view.
			if (model.Header.WritingAcad2007)
			{
				if (view.VisualStyle != null)
				{
					WriteObjectReference(348, view.VisualStyle);
				}
				WriteValue(292, view.UseDefaultLighting);
				WriteValue(282, (byte) view.DefaultLightingType);
				WriteValue(141, view.Brightness);
				WriteValue(142, view.Contrast);
				WriteColor(63, view.AmbientColor);
				if (view.Sun != null)
				{
					WriteObjectReference(361, view.Sun);
				}
            }
			view.WriteExtensionData(this);
		}

		private void WriteVPortsTable()
		{
			// Same skip rule as the view and UCS tables: empty and WritingAcadVersion false.
			if (model.VPorts.Count <= 0 && !model.Header.WritingAcadVersion)
				return;

			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102805));
			WriteHandledObject(model.VPortHandle);
			WriteSubclassMarker(StringLookup.GetString(102815));
			WriteValue(70, (short) model.VPorts.Count);
			foreach (DxfVPort vPort in model.VPorts)
			{
				WriteVPort(vPort);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteVPort(DxfVPort vPort)
		{
			WriteTag(CommonGroupValues.ZeroCodeValue11);
			WriteHandledObject(vPort);
			WriteSubclassMarker(StringLookup.GetString(102799));
			WriteSubclassMarker(StringLookup.GetString(102777));
			WriteValue(2, vPort.Name);
			WriteValue(70, (short) vPort.StandardFlags);
			WritePoint2D(10, vPort.BottomLeft);
			WritePoint2D(11, vPort.TopRight);
			WritePoint2D(12, vPort.Center);
			WritePoint2D(13, vPort.SnapBasePoint);
			WriteVector2D(14, vPort.SnapSpacing);
			WriteVector2D(15, vPort.GridSpacing);
			WriteVector3D(16, vPort.Direction);
			WritePoint3D(17, vPort.Target);
			// A height of 0 leaves code 40 out completely.
			if (vPort.Height != 0)
				WriteValue(40, vPort.Height);
			WriteValue(41, vPort.AspectRatio);
			WriteValue(42, vPort.LensLength);
			WriteValue(43, vPort.FrontClippingPlane);
			WriteValue(44, vPort.BackClippingPlane);
			// Both the snap rotation and twist angles go from radians to degrees.
			WriteValue(50, vPort.SnapRotationAngle * (180 / System.Math.PI));
			WriteValue(51, vPort.TwistAngle * (180 / System.Math.PI));
			WriteValue(71, (short) vPort.ViewMode);
			WriteValue(72, vPort.CircleZoomPercent);
			WriteValue(73, vPort.FastZoomPercent);
			// Booleans for UCS icon display, snap and grid are written as shorts, 1 or 0.
			WriteValue(74, (short) (vPort.DisplayUcs ? 1 : 0));
			WriteValue(75, (short) (vPort.Snap ? 1 : 0));
			WriteValue(76, (short) (vPort.ShowGrid ? 1 : 0));
			WriteValue(77, vPort.SnapStyle);
			WriteValue(78, vPort.SnapIsoPair);
			if (model.Header.WritingAcad2000)
			{
				WriteValue(281, (byte) vPort.RenderMode);
				WriteValue(65, (short) (vPort.UcsPerViewport ? 1 : 0));
				// Without a UCS, the origin, axes, elevation and reference are left out, but code
				// 79 is still written.
				if (vPort.Ucs != null)
				{
					WritePoint3D(110, vPort.Ucs.Origin);
					WriteVector3D(111, vPort.Ucs.XAxis);
					WriteVector3D(112, vPort.Ucs.YAxis);
				}
				WriteValue(79, (short) vPort.UcsOrthographicType);
				if (vPort.Ucs != null)
				{
					WriteValue(146, vPort.Ucs.Elevation);
					if (vPort.Ucs.Handle != 0)
					{
						if (vPort.UcsOrthographicType == OrthographicType.None)
							WriteObjectReference(345, vPort.Ucs);
						else
							WriteObjectReference(346, vPort.Ucs);
					}
				}
			}
			if (model.Header.WritingAcad2007)
			{
				if (vPort.VisualStyle != null)
				{
					WriteObjectReference(348, vPort.VisualStyle);
				}
				WriteValue(60, (short) vPort.UcsIcon);
				WriteValue(61, vPort.MinorGridLinesPerMajorGridLine);
				WriteValue(292, vPort.UseDefaultLighting);
				WriteValue(282, (byte) vPort.DefaultLightingType);
				WriteValue(141, vPort.Brightness);
				WriteValue(142, vPort.Contrast);
				WriteColor(63, vPort.AmbientColor);
				if (vPort.Sun != null)
				{
					WriteObjectReference(361, vPort.Sun);
				}
            }
			vPort.WriteExtensionData(this);
		}

		/// <summary>
		/// The app id table is written even when empty.
		/// </summary>
		private void WriteAppIdsTable()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102737));
			WriteHandledObject(model.AppIdHandle);
			WriteSubclassMarker(StringLookup.GetString(102747));
			WriteValue(70, (short) model.AppIds.Count);
			foreach (DxfAppId appId in model.AppIds)
			{
				WriteAppId(appId);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteAppId(DxfAppId appId)
		{
			// The record type is written as a code 0 string from the lookup and not through a
			// WriteTag constant.
			WriteValue(0, StringLookup.GetString(102731));
			WriteHandledObject(appId);
			WriteSubclassMarker(StringLookup.GetString(102709));
			WriteSubclassMarker(StringLookup.GetString(102703));
			WriteValue(2, appId.Name);
			WriteValue(70, (short) appId.StandardFlags);
			appId.WriteExtensionData(this);
		}

		private void WriteDimensionStylesTable()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(102681));
			WriteHandledObject(model.DimensionStyleHandle);
			WriteSubclassMarker(StringLookup.GetString(102656));
			WriteValue(70, (short) model.DimensionStyles.Count);
			// For 2000 output, an extra subclass marker and a 71 value of 0 follow the count,
			// before any style records.
			if (model.Header.WritingAcad2000)
			{
				WriteSubclassMarker(StringLookup.GetString(103152));
				WriteValue(71, (short) 0);
			}
			foreach (DxfDimensionStyle dimStyle in model.DimensionStyles)
			{
				WriteDimensionStyle(dimStyle);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteDimensionStyle(DxfDimensionStyle dimStyle)
		{
			WriteValue(0, StringLookup.GetString(103150));
			// The handle of a dimension style goes under code 105, through
			// WriteHandledObjectWithCode, and not through the usual WriteHandledObject.
			WriteHandledObjectWithCode(dimStyle, 105);
			WriteSubclassMarker(StringLookup.GetString(103125));
			WriteSubclassMarker(StringLookup.GetString(103119));
			WriteValue(2, dimStyle.Name);
			WriteValue(70, (short) dimStyle.StandardFlags);
			WriteValue(3, dimStyle.PostFix);
			WriteValue(4, dimStyle.AlternateDimensioningSuffix);
			// Before 2000, arrow blocks are written by name under 5, 6 and 7, with an empty string
			// when unset. From 2000 on, they are written as references under 342 to 344 further
			// down.
			if (!model.Header.WritingAcad2000)
			{
				if (dimStyle.ArrowBlock != null)
					WriteString(
						5, ResolveVersionName(dimStyle.ArrowBlock.Name));
				else
					WriteString(5, string.Empty);
				if (dimStyle.FirstArrowBlock != null)
					WriteString(
						6,
						ResolveVersionName(dimStyle.FirstArrowBlock.Name));
				else
					WriteString(6, string.Empty);
				if (dimStyle.SecondArrowBlock != null)
					WriteString(
						7,
						ResolveVersionName(dimStyle.SecondArrowBlock.Name));
				else
					WriteString(7, string.Empty);
			}
			WriteValue(40, dimStyle.ScaleFactor);
			WriteValue(41, dimStyle.ArrowSize);
			WriteValue(42, dimStyle.ExtensionLineOffset);
			WriteValue(43, dimStyle.DimensionLineIncrement);
			WriteValue(44, dimStyle.ExtensionLineExtension);
			WriteValue(45, dimStyle.Rounding);
			WriteValue(46, dimStyle.DimensionLineExtension);
			WriteValue(47, dimStyle.PlusTolerance);
			WriteValue(48, dimStyle.MinusTolerance);
			// For 2007, these values are written only when they differ from the defaults compared
			// here: length 1, angle π/4, fill mode None, and the symbol above the text.
			if (model.Header.WritingAcad2007)
			{
				if (dimStyle.FixedExtensionLineLength != 1)
				{
					WriteValue(49, dimStyle.FixedExtensionLineLength);
				}
				if (dimStyle.JoggedRadiusDimensionTransverseSegmentAngle !=
					(System.Math.PI / 4))
				{
					// The jog angle is compared with π/4 and written with no degree conversion.
					WriteValue(50, dimStyle.JoggedRadiusDimensionTransverseSegmentAngle);
				}
				if (dimStyle.TextBackgroundFillMode !=
					DimensionTextBackgroundFillMode.None)
				{
					WriteValue(69, (short) dimStyle.TextBackgroundFillMode);
				}
				// The background color is written only when the fill mode is
				// DimensionTextBackgroundColor.
				if (dimStyle.TextBackgroundFillMode ==
					DimensionTextBackgroundFillMode.DimensionTextBackgroundColor)
				{
					WriteColor(70, dimStyle.TextBackgroundColor);
				}
				if (dimStyle.ArcLengthSymbolPosition !=
					ArcLengthSymbolPosition.AboveDimensionText)
				{
					WriteValue(90, (int) dimStyle.ArcLengthSymbolPosition);
				}
			}
			WriteValue(140, dimStyle.TextHeight);
			WriteValue(141, dimStyle.CenterMarkSize);
			WriteValue(142, dimStyle.TickSize);
			WriteValue(143, dimStyle.AlternateUnitScaleFactor);
			WriteValue(144, dimStyle.LinearScaleFactor);
			WriteValue(145, dimStyle.TextVerticalPosition);
			WriteValue(146, dimStyle.ToleranceScaleFactor);
			WriteValue(147, dimStyle.DimensionLineGap);
			if (model.Header.WritingAcad2000)
			{
				WriteValue(148, dimStyle.AlternateUnitRounding);
			}
			WriteValue(71, (short) (dimStyle.GenerateTolerances ? 1 : 0));
			WriteValue(72, (short) (dimStyle.LimitsGeneration ? 1 : 0));
			WriteValue(73, (short) (dimStyle.TextInsideHorizontal ? 1 : 0));
			WriteValue(74, (short) (dimStyle.TextOutsideHorizontal ? 1 : 0));
			WriteValue(
				75, (short) (dimStyle.SuppressFirstExtensionLine ? 1 : 0));
			WriteValue(
				76, (short) (dimStyle.SuppressSecondExtensionLine ? 1 : 0));
			// The enums are cast through byte before short, which keeps only their low eight bits.
			WriteValue(77, (short) (byte) dimStyle.TextVerticalAlignment);
			WriteValue(78, (short) (byte) dimStyle.ZeroHandling);
			if (model.Header.WritingAcad2000)
			{
				WriteValue(79, (short) (byte) dimStyle.AngularZeroHandling);
			}
			WriteValue(
				170, (short) (dimStyle.AlternateUnitDimensioning ? 1 : 0));
			WriteValue(171, dimStyle.AlternateUnitDecimalPlaces);
			WriteValue(172, (short) (dimStyle.TextOutsideExtensions ? 1 : 0));
			WriteValue(173, (short) (dimStyle.SeparateArrowBlocks ? 1 : 0));
			WriteValue(174, (short) (dimStyle.TextInsideExtensions ? 1 : 0));
			WriteValue(
				175, (short) (dimStyle.SuppressOutsideExtensions ? 1 : 0));
			// The three colors go through WriteColorFull with ByBlock passed in and a flag that is
			// true for Dxf12 and earlier.
			WriteColorFull(
				176, dimStyle.DimensionLineColor, Color.ByBlock,
				version <= DxfVersion.Dxf12, false);
			WriteColorFull(
				177, dimStyle.ExtensionLineColor, Color.ByBlock,
				version <= DxfVersion.Dxf12, false);
			WriteColorFull(
				178, dimStyle.TextColor, Color.ByBlock, version <= DxfVersion.Dxf12,
				false);
			if (model.Header.WritingAcad2000)
			{
				WriteValue(179, dimStyle.AngularDimensionDecimalPlaces);
			}
			// Linear unit format goes under 270 before 2000 and under 277 from 2000 on. Likewise,
			// ArrowsTextFit goes under 287 before 2000 and under 289 from 2000 on.
			if (model.Header.WritingAcadVersion)
			{
				if (!model.Header.WritingAcad2000)
				{
					WriteValue(270, (short) dimStyle.LinearUnitFormat);
				}
				WriteValue(271, dimStyle.DecimalPlaces);
				WriteValue(272, dimStyle.ToleranceDecimalPlaces);
				WriteValue(273, (short) dimStyle.AlternateUnitFormat);
				WriteValue(274, dimStyle.AlternateUnitToleranceDecimalPlaces);
				WriteValue(275, (short) dimStyle.AngularUnit);
			}
			if (model.Header.WritingAcad2000)
			{
				WriteValue(276, (short) dimStyle.FractionFormat);
				WriteValue(277, (short) dimStyle.LinearUnitFormat);
				WriteValue(278, (short) dimStyle.DecimalSeparator);
				WriteValue(279, (short) dimStyle.TextMovement);
			}
			if (model.Header.WritingAcadVersion)
			{
				WriteValue(280, (byte) dimStyle.TextHorizontalAlignment);
				WriteBoolAsByte(281, dimStyle.SuppressFirstDimensionLine);
				WriteBoolAsByte(282, dimStyle.SuppressSecondDimensionLine);
				WriteValue(283, (byte) dimStyle.ToleranceAlignment);
				WriteValue(284, (byte) dimStyle.ToleranceZeroHandling);
				WriteValue(285, (byte) dimStyle.AlternateUnitZeroHandling);
				WriteValue(286, (byte) dimStyle.AlternateUnitToleranceZeroHandling);
				if (!model.Header.WritingAcad2000)
				{
					WriteValue(287, (byte) dimStyle.ArrowsTextFit);
				}
				WriteValue(288, (byte) dimStyle.CursorUpdate);
			}
			if (model.Header.WritingAcad2000)
			{
				WriteValue(289, (byte) dimStyle.ArrowsTextFit);
			}
			// Code 290 is written only for 2007 and only when the extension line length is fixed,
			// so its value is always true when present.
			if (model.Header.WritingAcad2007 &&
				dimStyle.IsExtensionLineLengthFixed)
			{
				WriteValue(290, dimStyle.IsExtensionLineLengthFixed);
			}
			if (model.Header.WritingAcadVersion && dimStyle.TextStyle != null)
			{
				WriteObjectReference(340, dimStyle.TextStyle);
			}
			if (model.Header.WritingAcad2000)
			{
				if (dimStyle.LeaderArrowBlock != null)
				{
					WriteObjectReference(341, dimStyle.LeaderArrowBlock);
				}
				if (dimStyle.ArrowBlock != null)
				{
					WriteObjectReference(342, dimStyle.ArrowBlock);
				}
				if (dimStyle.FirstArrowBlock != null)
				{
					WriteObjectReference(343, dimStyle.FirstArrowBlock);
				}
				if (dimStyle.SecondArrowBlock != null)
				{
					WriteObjectReference(344, dimStyle.SecondArrowBlock);
				}
				if (model.Header.WritingAcad2007)
				{
					// Line type references are skipped when null or equal to the model's ByBlock
					// line type.
					if (dimStyle.DimensionLineLineType != null &&
						dimStyle.DimensionLineLineType !=
							model.ByBlockLineType)
					{
						WriteObjectReference(345, dimStyle.DimensionLineLineType);
					}
					if (dimStyle.FirstExtensionLineLineType != null &&
						dimStyle.FirstExtensionLineLineType !=
							model.ByBlockLineType)
					{
						WriteObjectReference(346, dimStyle.FirstExtensionLineLineType);
					}
					if (dimStyle.SecondExtensionLineLineType != null &&
						dimStyle.SecondExtensionLineLineType !=
							model.ByBlockLineType)
					{
						WriteObjectReference(347, dimStyle.SecondExtensionLineLineType);
					}
				}
				WriteValue(371, dimStyle.DimensionLineWeight);
				WriteValue(372, dimStyle.ExtensionLineWeight);
			}
			dimStyle.WriteExtensionData(this);
		}

		private void WriteBlockRecordsTable()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue04);
			WriteValue(2, StringLookup.GetString(103079));
			WriteHandledObject(model.BlockRecordHandle);
			WriteSubclassMarker(StringLookup.GetString(103082));
			WriteValue(70, (short) 3);
			// Records are written for named blocks first, then anonymous ones, in the same order
			// WriteBlocks uses for the block definitions.
			foreach (DxfBlock block in model.Blocks)
			{
				WriteBlockRecord(block);
			}
			foreach (DxfBlock block in model.AnonymousBlocks)
			{
				WriteBlockRecord(block);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue08);
		}

		private void WriteBlockRecord(DxfBlock block)
		{
			WriteValue(0, StringLookup.GetString(103066));
			WriteHandledObject(block);
			WriteSubclassMarker(StringLookup.GetString(103053));
			WriteSubclassMarker(StringLookup.GetString(103015));
			WriteValue(2, ResolveVersionName(block.Name));
			// The layout reference needs IsSubclassWriteEnabled and 2000 output as well as a
			// non-null layout.
			if (IsSubclassWriteEnabled && model.Header.WritingAcad2000 &&
				block.Layout != null)
			{
				WriteObjectReference(340, block.Layout);
			}
			// Units and the explodable and uniform-scale flags are written only for Dxf21 and
			// later.
			if (version >= DxfVersion.Dxf21)
			{
				WriteValue(70, (short) block.BlockUnits);
				WriteValue(280, (byte) (block.Explodable ? 1 : 0));
				WriteValue(281, (byte) (block.ScaleUniformly ? 1 : 0));
			}
			block.WriteExtensionData(this);
		}

		private void WriteBlocks()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue01);
			WriteTag(CommonGroupValues.TwoCodeValue04);
			foreach (DxfBlock block in model.Blocks)
			{
				WriteBlock(block);
			}
			foreach (DxfBlock block in model.AnonymousBlocks)
			{
				WriteBlock(block);
			}
			WriteTag(CommonGroupValues.ZeroCodeValue02);
		}

		/// <summary>
		/// Writes the block begin record, the block's entities (or its layout's entities and
		/// viewports), then the block end record. The current-block state is set around the
		/// entities.
		/// </summary>
		private void WriteBlock(DxfBlock block)
		{
			DxfBlockBegin blockBegin = block.BlockBegin;
			WriteEntityCommon(blockBegin);
			WriteSubclassMarker(StringLookup.GetString(102994));
			string blockName = block.Name;
			// Only for exactly Dxf12, names that start with the lookup prefix and match one of two
			// lookup names (ignoring case) are replaced by other lookup names. Any other name is
			// kept.
			if (model.Header.AcadVersion == DxfVersion.Dxf12)
			{
				if (blockName.StartsWith(StringLookup.GetString(102979)))
				{
					if (string.Compare(
						blockName, StringLookup.GetString(102977),
						StringComparison.InvariantCultureIgnoreCase) == 0)
						blockName = StringLookup.GetString(102964);
					else if (string.Compare(
						blockName, StringLookup.GetString(102951),
						StringComparison.InvariantCultureIgnoreCase) == 0)
						blockName = StringLookup.GetString(102954);
				}
			}
			WriteValue(2, ResolveVersionName(blockName));
			// The non-constant attribute flag is recomputed from the block's contents, overriding
			// whatever the stored flags say.
			BlockFlags flags = block.Flags;
			if (block.HasNonConstantAttributeDefinitions())
			{
				flags |= BlockFlags.HasNonConstantAttributeDefinitions;
			}
			else
			{
				flags &= ~BlockFlags.HasNonConstantAttributeDefinitions;
			}
			WriteValue(70, (short) flags);
			if (block.IsExternalReferenceUnloaded &&
				version > DxfVersion.Dxf12)
			{
				WriteValue(71, (short) 1);
			}
			WritePoint3D(10, block.BasePoint);

			// The same resolved name is written again under code 3.
			WriteValue(3, ResolveVersionName(blockName));

			if (block.ExternalReference != null)
				WriteValue(1, block.ExternalReference);
			if (block.Description != null)
				WriteValue(4, block.Description);
			blockBegin.WriteExtensionData(this);
			DxfLayout layout = block.Layout;
			// The visitor is reused for each entity; IsSupported reflects the entity it last
			// visited, so it is read right after each Accept.
			SabFlagVisitor visitor = new SabFlagVisitor(version);
			// Without a layout, the block's own entities are written and none are marked as paper
			// space.
			if (layout == null)
			{
				SetCurrentBlock(block, false);
				DxfEntityVisitor ev = new DxfEntityVisitor(this);
				foreach (DxfEntity entity in block.Entities)
				{
					if (entity.ShouldWrite(model))
					{
						entity.Accept(visitor);
						if (visitor.IsSupported)
						{
							entity.Accept(ev);
						}
					}
				}
			}
			else if (layout != model.ModelLayout &&
					 string.Compare(block.Name, StringLookup.GetString(102951),
									StringComparison.InvariantCultureIgnoreCase) != 0)
			{
				// A layout other than the model layout, on a block whose name does not match the
				// lookup name, writes its entities in paper space, followed by its viewports.
				// Blocks that fail both tests write no entities here.
				SetCurrentBlock(block, true);
				DxfEntityVisitor ev = new DxfEntityVisitor(this);
				foreach (DxfEntity entity in layout.Entities)
				{
					if (entity.ShouldWrite(model))
					{
						entity.Accept(visitor);
						if (visitor.IsSupported)
						{
							entity.Accept(ev);
						}
					}
				}
				// For 2000 output, viewports go through WriteViewport; otherwise they go through
				// WriteViewportBasic.
				bool twoHandles = model.Header.WritingAcad2000;
				foreach (DxfViewport viewport in layout.Viewports)
				{
					if (twoHandles)
					{
						WriteViewport(viewport);
					}
					else
					{
						WriteViewportBasic(viewport);
					}
				}
			}
			WriteValue(0, StringLookup.GetString(102941));
			// The end record uses BlockEnd's handle and is always placed on the model's zero
			// layer.
			WriteHandledObject(block.BlockEnd);
			WriteSubclassMarker(StringLookup.GetString(102918));
			WriteValue(8, model.ZeroLayer.Name);
			WriteSubclassMarker(StringLookup.GetString(102923));
			// Clearing the state stops the next block's begin record from inheriting this block's
			// paper-space setting.
			SetCurrentBlock(null, false);
		}

		private void WriteEntities()
		{
			WriteTag(CommonGroupValues.ZeroCodeValue01);
			WriteTag(CommonGroupValues.TwoCodeValue05);
			// Model entities are written with the model space block current and not in paper
			// space.
			SetCurrentBlock(model.ModelSpaceBlock, false);

			DxfEntityVisitor ev = new DxfEntityVisitor(this);
			SabFlagVisitor visitor = new SabFlagVisitor(version);
			// Each model entity goes only through the support check, with no ShouldWrite filter on
			// this path.
			foreach (DxfEntity entity in model.Entities)
			{
				entity.Accept(visitor);
				if (visitor.IsSupported)
				{
					entity.Accept(ev);
				}
			}
			DxfBlock paperSpaceBlock = null;
			// If the anonymous blocks include the paper-space name from the lookup, that block's
			// layout entities and viewports follow in paper space.
			if (model.AnonymousBlocks.TryGetValue(
				StringLookup.GetString(103422), out paperSpaceBlock))
			{
				SetCurrentBlock(paperSpaceBlock, true);
				DxfLayout layout = paperSpaceBlock.Layout;
				if (layout != null)
				{
					ev = new DxfEntityVisitor(this);
					foreach (DxfEntity entity in layout.Entities)
					{
						entity.Accept(visitor);
						if (visitor.IsSupported)
						{
							entity.Accept(ev);
						}
					}
					foreach (DxfViewport viewport in layout.Viewports)
					{
						// Here the version test reads the header of the viewport's own model.
						if (viewport.Model.Header.WritingAcad2000)
							WriteViewport(viewport);
						else
							WriteViewportBasic(viewport);
					}
				}
			}

			WriteTag(CommonGroupValues.ZeroCodeValue02);
			// State is cleared so that writing after the entities section sees no current block.
			SetCurrentBlock(null, false);
		}

		/// <summary>
		/// Both fields are set together so the paper-space flag cannot get out of step with the
		/// block.
		/// </summary>
		private void SetCurrentBlock(DxfBlock block, bool isPaperSpace)
		{
			currentBlock = block;
			inPaperSpace = isPaperSpace;
		}

		/// <summary>
		/// Writes the fields shared by all entities: type, handle, paper-space flag, layer, line
		/// type, color and, by version, true color, transparency, scale, visibility, line weight,
		/// plot style and material. Values equal to their defaults are left out.
		/// </summary>
		internal void WriteEntityCommon(DxfEntity entity)
		{
			WriteValue(0, entity.EntityType);
			WriteHandledObject(entity);
			WriteSubclassMarker(StringLookup.GetString(103393));
			// The entity decides from the current section state whether to mark itself as paper
			// space.
			if (entity.IsInPaperSpace(inPaperSpace))
			{
				// Associate with paper space.
				WriteValue(67, (short) 1);
			}
			WriteValue(8, model.GetLayer(entity).Name);
			// A null line type or the ByLayer line type writes no code 6, leaving the default.
			if (entity.LineType != null && entity.LineType != model.ByLayerLineType)
			{
				WriteValue(6, entity.LineType.Name);
			}
			WriteEntityColor(62, entity.Color);
			// True color under 420 and 430, and transparency under 440, are written only for Dxf18
			// and later.
			if (version >= DxfVersion.Dxf18)
			{
				if (entity.DxfColor != null)
				{
					WriteValue(420, entity.DxfColor.Color.ToArgb(0));
					WriteValue(430, entity.DxfColor.Color.GetExtendedColorInfo());
				}
				if (entity.Transparency != Transparency.ByLayer)
				{
					WriteValue(440, (int) entity.Transparency.Data);
				}
			}
			// Scale 1 is the default and is left out; 0.5 would be written under 48.
			if (entity.LineTypeScale != 1)
			{
				WriteValue(48, entity.LineTypeScale);
			}
			// 1 = not visible, 0 (default) = visible
			if (!entity.Visible)
			{
				WriteValue(60, (short) 1);
			}
			// Line weight -1 is left out, and line weight is written only for Dxf15 and later.
			if (version >= DxfVersion.Dxf15 && entity.LineWeight != -1)
			{
				WriteValue(370, entity.LineWeight);
			}
			if (version >= DxfVersion.Dxf15 && entity.PlotStyle != null)
			{
				WriteObjectReference(390, entity.PlotStyle);
			}
			// Material references start at Dxf21, while plot style references start at Dxf15.
			if (version >= DxfVersion.Dxf21 && entity.Material != null)
			{
				WriteObjectReference(347, entity.Material);
			}
        }

		/// <summary>
		/// An arc is a circle record plus its own subclass marker and the start and end angles in
		/// degrees. For example, angles of 0 and π are written as 0 and 180.
		/// </summary>
		private void WriteArc(DxfArc arc)
		{
			WriteCircleCommon(arc);
			WriteSubclassMarker(StringLookup.GetString(103382));
			WriteValue(50, arc.StartAngle * (180 / System.Math.PI));
			WriteValue(51, arc.EndAngle * (180 / System.Math.PI));
		}

		/// <summary>
		/// Writes the common fields, the circle subclass, center, radius and extrusion; both arcs
		/// and circles use this path.
		/// </summary>
		private void WriteCircleCommon(DxfCircle circle)
		{
			WriteEntityCommon(circle);
			WriteSubclassMarker(StringLookup.GetString(103390));
			WritePoint3D(10, circle.Center);
			// A thickness of 0 is the default and is left out.
			if (circle.Thickness != 0)
			{
				WriteValue(39, circle.Thickness);
			}
			WriteValue(40, circle.Radius);
			// The extrusion is handed to WriteExtrusionIfNotDefault, which decides whether to
			// write it.
			WriteExtrusionIfNotDefault(circle.ZAxis);
		}
	}
}
