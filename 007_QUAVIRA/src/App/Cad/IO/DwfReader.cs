/*
 * Converts a DWF stream into a DxfModel: ReadModel builds a reader and Read checks the 12-byte
 * version header. Streams below version 6.0 go straight into the opcode loop; later ones are
 * opened as a zip archive, and each content-bearing Sheet in header.xml is loaded into memory,
 * mapped to a layout and run through the loop. ReadOpcodes dispatches each byte to a reader
 * method. Drawing readers pass points through TransformPoint, which accumulates relative
 * coordinates in currentPoint, then append entities via AddEntity, which stamps the current color,
 * transparency and visibility. Attribute opcodes only change fields that later entities pick up.
 * Extended records push a DwfFlag on open and pop it on close, and ReadBlock temporarily redirects
 * entities into a block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.XPath;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO.Dwf;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Text;
using QUAVIRA.Drawing;
using QUAVIRA.IO;
using QUAVIRA.Math;
using QUAVIRA.Text;
using BoundaryPath = QUAVIRA.Cad.Model.Entities.DxfHatch.BoundaryPath;
using Polyline = QUAVIRA.Cad.Model.Entities.DxfHatch.BoundaryPath.Polyline;
using Vertex = QUAVIRA.Cad.Model.Entities.DxfHatch.BoundaryPath.Polyline.Vertex;

namespace QUAVIRA.Cad.IO
{
	using Math = System.Math;
	/// <summary>
	/// Reader for Design Web Format files.
	/// </summary>
	internal class DwfReader {
		#region Private Fields 

		/// <summary>
		/// The model being filled; ReadModel returns it once Read finishes.
		/// </summary>
		private DxfModel model = new DxfModel();

		/// <summary>
		/// Layout that receives entities: the model layout at first, then the layout chosen for
		/// each sheet.
		/// </summary>
		private DxfLayout layout;

		private DwfPageDescriptor pageDescriptor;

		private DwfObjectNode objectNode;

		/// <summary>
		/// List AddEntity appends to; it points at the current layout's entities, or at a block's
		/// entities while ReadBlock runs a nested opcode loop.
		/// </summary>
		private IList<DxfEntity> entities;

		/// <summary>
		/// All four readers are built over the same stream by CreateReaders, so they share one read
		/// position.
		/// </summary>
		private DwfStreamReader streamReader;

		private DwfOpcodeReader int16Reader;

		private DwfOpcodeReader int32Reader;

		private DwfTextReader textReader;

		private byte majorVersion;

		private byte minorVersion;

		/// <summary>
		/// Packed as major * 100 + minor by ReadVersion, so "(DWF V00.55)" gives 55.
		/// </summary>
		private DwfVersion version;

		/// <summary>
		/// Starts with one disabled flag pushed by the constructor, so a Peek after closing the
		/// outermost extended record still finds a flag.
		/// </summary>
		private Stack<DwfFlag> flagStack = new Stack<DwfFlag>();

		/// <summary>
		/// Mirrors the top of flagStack and is updated on every push and pop.
		/// </summary>
		private DwfFlag currentFlag;

		/// <summary>
		/// Matrix filled in place by ReadObjectTransform; the same instance is handed to every
		/// object node, so a record without a matrix reuses the previous values.
		/// </summary>
		private Matrix4D transform = Matrix4D.Identity;

		private TransformConfig transformConfig = new TransformConfig();

		/// <summary>
		/// Current color that ApplyColor copies onto each new entity; set by the RGBA and
		/// color-index opcodes.
		/// </summary>
		private Color color = Color.ByLayer;

		private Transparency transparency = Transparency.ByLayer;

		private string fontName = "TXT_STYLE";

		/// <summary>
		/// Filled from ReadFont's flag byte; HasWideWidthFactor and UsesWideWidthFactor test it.
		/// </summary>
		private DwfTextFlags textFlags;

		/// <summary>
		/// Raw height from ReadFont; CreateText scales it for TrueType fonts.
		/// </summary>
		private int textHeight;

		private double textRotation;

		/// <summary>
		/// Stored by ReadFont as a 16-bit value divided by 1024, so 1024 means 1.0 and 512 means
		/// 0.5.
		/// </summary>
		private double textWidthFactor = 1d;

		private double textObliqueAngle;

		private int unusedValue1;

		private Encoding encoding = Encoding.ASCII;

		/// <summary>
		/// Style given to every new DxfText; starts as the model's default and is replaced by
		/// SetTextStyle.
		/// </summary>
		private DxfTextStyle textStyle;

		private int unusedValue2;

		private bool fill;

		private int lineWeight;

		private double markerSize;

		private const string VersionPrefix = "(DWF V";

		private const string VersionSuffix = ")";

		private const string GlyphBlockPrefix = "*Uglyph_";

		/// <summary>
		/// Running origin for relative coordinates: TransformPoint adds each decoded point to it
		/// and stores the sum, and ReadOrigin resets it absolutely.
		/// </summary>
		private Vector2D currentPoint;

		/// <summary>
		/// Toggled by opcodes 86 and 118 and copied onto each later entity by PrepareEntity.
		/// </summary>
		private bool visible = true;

		private DwfObjectHeader graphicsState = new DwfObjectHeader();

		private int objectNodeId;

		/// <summary>
		/// Palette from the binary or ASCII color-map records; the ASCII form sets it to null when
		/// its count is not positive.
		/// </summary>
		private ArgbColor[] colorMap;

		/// <summary>
		/// Image definitions keyed by path id; a later image with the same id replaces the earlier
		/// entry.
		/// </summary>
		private Dictionary<int, DxfImageDef> images = new Dictionary<int, DxfImageDef>();

		private Dictionary<int, DwfBlockInstance> blockInstances = new Dictionary<int, DwfBlockInstance>();
		#endregion

		#region Constructors 

		/// <summary>
		/// Readers are created before anything else so the opcode loop can start on the given
		/// stream; pushing the base flag keeps flagStack non-empty for the pop-then-peek in the
		/// extended record readers.
		/// </summary>
		public DwfReader(Stream stream) {
			CreateReaders(stream);
			layout = model.ModelLayout;
			entities = model.Entities;
			textStyle = model.DefaultTextStyle;
			currentFlag = new DwfFlag(false);
			flagStack.Push(currentFlag);
			pageDescriptor = new DwfPageDescriptor();
			objectNode = new DwfObjectNode();
		}

		#endregion

		#region Properties 

		internal Vector2D CurrentPoint {
			get { return currentPoint; }
			set { currentPoint = value; }
		}

		internal DwfObjectHeader GraphicsState {
			get { return graphicsState; }
			set { graphicsState = value; }
		}
		#endregion

		#region Internal Methods 

		/// <summary>
		/// Single entry point: one reader per stream, and the filled model is returned after the
		/// full read.
		/// </summary>
		public static DxfModel ReadModel(Stream stream) {
			var dwfReader = new DwfReader(stream);
			dwfReader.Read();
			return dwfReader.model;
		}

		/// <summary>
		/// Turns a relative point into an absolute one and makes it the new origin: with
		/// currentPoint (100,50), the point (10,-5) yields (110,45), and a following (1,1) yields
		/// (111,46). Every caller therefore depends on the order in which points are read.
		/// </summary>
		internal Point2D TransformPoint(Point2D point) {
			Point2D point2D = point + currentPoint;
			currentPoint = (Vector2D)point2D;
			return point2D;
		}
		#endregion

		#region Private Methods 

		/// <summary>
		/// Called again for each sheet with that sheet's in-memory content, which moves every
		/// reader to the new stream at once.
		/// </summary>
		private void CreateReaders(Stream stream) {
			streamReader = new DwfStreamReader(this, stream);
			int16Reader = new Int16BinaryReader(this, stream);
			int32Reader = new Int32BinaryReader(this, stream);
			textReader = new DwfTextReader(this, stream);
		}

		/// <summary>
		/// Version 6.0 and above wraps the content in a zip package; older versions are a bare
		/// opcode stream after the header.
		/// </summary>
		private void Read() {
			ReadVersion();
			if (version < DwfVersion.V_6_0) {
				ReadOpcodes();
			} else {
				using (ZipArchive archive = new ZipArchive(streamReader.BaseStream, ZipArchiveMode.Read)) {
					ZipArchiveEntry headerEntry = archive.GetEntry("header.xml");
					if (headerEntry == null) {
						throw new Exception(StringLookup.GetString(57422));
					}
					using (Stream stream = headerEntry.Open()) {
						XPathDocument doc = new XPathDocument(stream);
						XPathNavigator nav = doc.CreateNavigator();
						// The root element must be Header with a Sheets child; any other layout is
						// rejected with the same error as a missing header.xml.
						if (!nav.MoveToFirstChild() || nav.LocalName != "Header") {
							throw new Exception(StringLookup.GetString(57422));
						}
						if (!nav.MoveToChild("Sheets", nav.NamespaceURI)) {
							throw new Exception(StringLookup.GetString(57422));
						}
						// With no Sheet elements nothing is read and the model keeps only its
						// default layout.
						if (nav.MoveToChild("Sheet", nav.NamespaceURI)) {
							DxfLayout firstLayout = null;
							do {
								// Each sheet starts from a fresh descriptor, and objectNode stays
								// null until a sheet with content is found.
								pageDescriptor = new DwfPageDescriptor();
								objectNode = null;
								pageDescriptor.ReadManifest(archive, nav);
								// Sheets without content, or with an empty Title, are skipped;
								// Title is used as the name of the archive entry holding the
								// opcodes.
								if (pageDescriptor.HasContent && !string.IsNullOrEmpty(pageDescriptor.Title)) {
									ZipArchiveEntry contentEntry = archive.GetEntry(pageDescriptor.Title);
									if (contentEntry != null) {
										PagedMemoryStream contentStream;
										using (Stream entryStream = contentEntry.Open()) {
											// The entry is copied into a PagedMemoryStream before
											// its stream is closed, because the opcode readers
											// step back and set Position, and that needs a
											// seekable stream.
											contentStream = new PagedMemoryStream(entryStream, contentEntry.Length);
										}
										CreateReaders(contentStream);
										// Layouts are keyed by the page description, so two sheets
										// with the same description draw into one layout.
										if (!model.Layouts.TryGetValue(pageDescriptor.Description, out layout)) {
											layout = new DxfLayout(pageDescriptor.Description);
											model.Layouts.Add(layout);
										}
										// The first sheet that has content becomes the active
										// layout; model space is shown only when that layout isn't
										// paper space.
										if (firstLayout == null) {
											firstLayout = layout;
											model.ActiveLayout = layout;
											model.Header.ShowModelSpace = !layout.PaperSpace;
										}
										entities = layout.Entities;
										objectNode = new DwfObjectNode();
										ReadOpcodes();
									}
								}
							} while (nav.MoveToNext());
						}
					}
				}
			}
		}

		/// <summary>
		/// Expects exactly 12 ASCII bytes such as "(DWF V06.00)": six prefix characters, two digits
		/// at 6–7, a dot at 8, two digits at 9–10 and ")" at 11. Any other shape throws.
		/// </summary>
		private void ReadVersion() {
			byte[] versionBytes = streamReader.ReadBytes(12);
			string versionString = Encodings.Ascii.GetString(versionBytes);
			if (!versionString.StartsWith("(DWF V") || !versionString.EndsWith(")")) {
				throw new Exception(StringLookup.GetString(57369));
			}
			if (versionString[8] != '.' || !byte.TryParse(
				versionString.Substring(6, 2), out majorVersion
			) || !byte.TryParse(versionString.Substring(9, 2), out minorVersion)) {
				throw new Exception(StringLookup.GetString(57369));
			}
			version = (DwfVersion)(ushort)(majorVersion * 100 + minorVersion);
		}

		/// <summary>
		/// Consumes one byte per iteration. Opcodes 41 and 125 end the current loop, which hands
		/// control back to Read or to the ReadBlock that started a nested loop.
		/// </summary>
		private void ReadOpcodes() {
			bool end = false;
			byte opcode;
			while ((opcode = streamReader.ReadRawByte()) >= 0) {
				switch (opcode) {
					// Tab, line feed, carriage return and space between opcodes are skipped.
					case 9:
					case 10:
					case 13:
					case 32:
						if (end) {
							return;
						}
						break;
					case 40:
						// The flag is pushed before the record is parsed because
						// ReadExtendedAsciiOpcode pops it on the closing ")" and throws if it was
						// an enabled one.
						currentFlag = new DwfFlag(false);
						flagStack.Push(currentFlag);
						ReadExtendedAsciiOpcode(out end);
						if (end) {
							return;
						}
						break;
					case 41:
						return;
					case 123:
						// Binary records push an enabled flag, and ReadExtendedBinaryOpcode
						// requires that flag on top when it pops.
						currentFlag = new DwfFlag(true);
						flagStack.Push(currentFlag);
						ReadExtendedBinaryOpcode();
						break;
					case 125:
						return;
					case 3:
						ReadColorRgba();
						break;
					case 6:
						ReadFont();
						break;
					case 7:
						// Each reader takes the point decoder as a delegate, so one method serves
						// both the short-point and int-point forms of a primitive; compare opcodes
						// 16 and 112 for polylines.
						ReadGouraudPolytriangle(streamReader.ReadShortPoint);
						break;
					case 11:
						ReadPolygonSet(streamReader.ReadShortPoint);
						break;
					case 12:
						ReadLine(streamReader.ReadShortPoint);
						break;
					case 14:
						new DwfObjectHeader().Kind += graphicsState.Kind + 1;
						break;
					case 16:
						ReadPolyline(streamReader.ReadShortPoint);
						break;
					case 17:
						ReadGouraudPolytriangle(streamReader.ReadShortPoint);
						break;
					case 18:
						ReadCircleShort();
						break;
					case 19:
						throw new Exception("DWF Current Layer not supported.");
					case 20:
						ReadPolytriangle(streamReader.ReadShortPoint);
						break;
					case 23:
						// Kept for the object-node handling; it doesn't affect the entities built
						// here.
						objectNodeId = streamReader.ReadInt32();
						break;
					case 24:
						ReadTextWithOptions();
						break;
					case 141:
						ReadPoints(streamReader.ReadShortPoint);
						break;
					case 67:
						ReadColorIndexAscii();
						break;
					case 69:
						ReadEllipseAscii();
						break;
					case 70:
						fill = true;
						break;
					case 71:
						ReadLineWeightAscii();
						break;
					case 76:
						ReadLineAscii();
						break;
					case 77:
						ReadPointsAscii();
						break;
					case 78:
						var header1 = new DwfObjectHeader();
						header1.ReadKind(int32Reader);
						break;
					case 79:
						ReadOrigin();
						break;
					case 80:
						ReadPolylineAscii();
						break;
					case 82:
						ReadArcAscii();
						break;
					case 83:
						ReadMarkerSizeAscii();
						break;
					case 86:
						visible = true;
						break;
					case 98:
						ReadBezier();
						break;
					case 99:
						ReadColorIndex();
						break;
					case 101:
						ReadEllipse();
						break;
					case 102:
						fill = false;
						break;
					case 103:
						ReadGouraudPolytriangle(streamReader.ReadIntPoint);
						break;
					case 108:
						ReadLine(streamReader.ReadIntPoint);
						break;
					case 109:
						ReadPoints(streamReader.ReadIntPoint);
						break;
					case 110:
						var header = new DwfObjectHeader();
						header.ReadKind(int16Reader);
						header.Kind = header.Kind + graphicsState.Kind;
						break;
					case 112:
						ReadPolyline(streamReader.ReadIntPoint);
						break;
					case 113:
						ReadGouraudPolytriangle(streamReader.ReadIntPoint);
						break;
					case 114:
						ReadCircle();
						break;
					case 115:
						ReadMarkerSize();
						break;
					case 116:
						ReadPolytriangle(streamReader.ReadIntPoint);
						break;
					case 118:
						visible = false;
						break;
					case 119:
						ReadMeshVertices();
						break;
					case 120:
						ReadText();
						break;
					case 135:
						ReadLineWeight();
						break;
					case 140:
						ReadLines(streamReader.ReadShortPoint);
						break;
					case 146:
						ReadArc();
						break;
					// Any byte without a case stops the whole read with an exception, so a stream
					// must contain only the opcodes handled above.
					default:
						throw new Exception($"{StringLookup.GetString(57850)}{opcode}{StringLookup.GetString(57834)}");
				}
			}
		}

		/// <summary>
		/// Reads the record type word and parses the body by type. Every branch must leave the
		/// stream at the record's closing ")" (after whitespace), which is then checked and
		/// consumed here.
		/// </summary>
		private void ReadExtendedAsciiOpcode(out bool endLoop) {
			endLoop = false;
			string type = streamReader.ReadTextWord();
			streamReader.SkipWhitespace();
			// This type carries an integer and one quoted string, plus a second quoted string only
			// when the next byte isn't ")".
			if (type == StringLookup.GetString(57649)) {
				streamReader.ReadTextInt();
				streamReader.SkipWhitespace();
				streamReader.ReadQuotedString();
				streamReader.SkipWhitespace();
				if (streamReader.PeekByte() != ')') {
					streamReader.ReadQuotedString();
				}
			} else if (type == StringLookup.GetString(57709)) {
				// This type's body is skipped and endLoop is set, so ReadOpcodes returns right
				// after this record.
				SkipExtendedAscii();
				endLoop = true;
			} else if (type == StringLookup.GetString(58083)) {
				ReadFontExtendedAscii();
			} else if (type == StringLookup.GetString(57727)) {
				ReadColorMapAscii();
			} else if (type == StringLookup.GetString(57717)) {
				ReadObjectTransform();
			} else if (type == StringLookup.GetString(58007)) {
				ReadObjectVersion();
			} else {
				// Unknown types are skipped as a whole, including nested parentheses and quoted
				// strings.
				SkipExtendedAscii();
			}
			streamReader.SkipWhitespace();
			char c = (char)streamReader.ReadRawByte();
			if (c != ')') {
				throw new Exception($"{StringLookup.GetString(58003)}{c}{StringLookup.GetString(57997)}");
			}
			// Pops the flag pushed at opcode 40; an enabled flag here means the ")" closed
			// something other than an ASCII record.
			if (flagStack.Pop().Enabled) {
				throw new Exception("Using draw opcode in mode that doesn't allow it.");
			}
			currentFlag = flagStack.Peek();
		}

		/// <summary>
		/// Skips to the ")" that closes the current record and leaves it unread. Depth counts
		/// unquoted parentheses, and inside single quotes a backslash skips the next byte and
		/// parentheses don't count. For "a (b 'x)y') c)", the quoted ")" is ignored, the ")" after
		/// "y'" brings depth back to 0, and the final ")" drops it to -1.
		/// </summary>
		private void SkipExtendedAscii() {
			bool inString = false;
			int depth = 0;
			char c = (char)streamReader.ReadRawByte();
			while (true) {
				if (inString) {
					if (c == '\\') {
						streamReader.ReadRawByte();
					} else if (c == '\'') {
						inString = false;
						streamReader.SkipWhitespace();
					}
				} else if (c == '\'') {
					inString = true;
				} else if (c == '(') {
					++depth;
				} else if (c == ')') {
					--depth;
					if (depth < 0) {
						// Stepping back leaves the closing ")" for ReadExtendedAsciiOpcode to
						// check.
						streamReader.StepBack();
						break;
					}
				}
				c = (char)streamReader.ReadRawByte();
			}
		}

		/// <summary>
		/// The length counts from just after the length field up to and including the closing "}".
		/// With the position at 100 after reading a length of 20, the boundary is 119: sub-records
		/// are read while the position is below 119, and byte 119 must be "}".
		/// </summary>
		private void ReadExtendedBinaryOpcode() {
			uint length = streamReader.ReadUInt32();
			if (length == 0) {
				throw new Exception(StringLookup.GetString(70488));
			}
			long recordBoundary = streamReader.Position + length - 1;
			while (streamReader.Position < recordBoundary) {
				ushort subOpcode = streamReader.ReadUInt16();
				switch (subOpcode) {
					case 1:
						ReadColorMap();
						break;
					case 2:
						ReadImage();
						break;
					case 3:
						ReadBlock();
						break;
					case 8:
						new DwfBoundsReader().ReadBounds(streamReader);
						break;
					default:
						// An unknown sub-opcode skips straight to the boundary, dropping the rest
						// of the record.
						streamReader.BaseStream.Position = recordBoundary;
						break;
				}
			}
			// A sub-record that read past the boundary makes the record invalid.
			if (streamReader.Position > recordBoundary) {
				throw new Exception(StringLookup.GetString(70488));
			}
			if (streamReader.ReadRawByte() != '}') {
				throw new Exception(StringLookup.GetString(70488));
			}
			// The flag pushed at opcode 123 must be enabled; anything else means the record
			// nesting doesn't match.
			if (!flagStack.Pop().Enabled) {
				throw new Exception("Stream position mismatch.");
			}
			currentFlag = flagStack.Peek();
		}

		/// <summary>
		/// The high byte is transparency and the low 24 bits are RGB: 0x80FF0000 gives transparency
		/// from 0x80 and color 0xFF0000.
		/// </summary>
		private void ReadColorRgba() {
			uint packedColor = streamReader.ReadUInt32();
			transparency = Transparency.Create((byte)(packedColor >> 24));
			color = Color.CreateFromRgb((int)packedColor & 0x00FFFFFF);
		}

		/// <summary>
		/// The 16-bit mask says which fields follow, in rising bit order. Fields whose bit is clear
		/// keep their previous values. Bits 2, 4, 8, 256 and 1024 are read and dropped so later
		/// fields stay aligned. Only bit 1 creates a new style.
		/// </summary>
		private void ReadFont() {
			ushort typeFlags = streamReader.ReadUInt16();
			DxfTextStyle newStyle = null;
			if ((typeFlags & 1) != 0) {
				newStyle = new DxfTextStyle();
				fontName = streamReader.ReadString();
				newStyle.Name = fontName;
				newStyle.FontFilename = fontName;
			}
			if ((typeFlags & 2) != 0) {
				streamReader.ReadRawByte();
			}
			if ((typeFlags & 4) != 0) {
				streamReader.ReadRawByte();
			}
			if ((typeFlags & 8) != 0) {
				streamReader.ReadRawByte();
			}
			if ((typeFlags & 16) != 0) {
				textFlags = (DwfTextFlags)streamReader.ReadRawByte();
			}
			if ((typeFlags & 32) != 0) {
				textHeight = streamReader.ReadInt32();
			}
			if ((typeFlags & 64) != 0) {
				textRotation = streamReader.ReadAngle16();
			}
			if ((typeFlags & 128) != 0) {
				// A stored 1536 gives a width factor of 1.5.
				textWidthFactor = streamReader.ReadUInt16() / 1024.0;
			}
			if ((typeFlags & 256) != 0) {
				streamReader.ReadUInt16();
			}
			if ((typeFlags & 512) != 0) {
				textObliqueAngle = streamReader.ReadAngle16();
			}
			if ((typeFlags & 1024) != 0) {
				streamReader.ReadUInt32();
			}
			if (newStyle != null) {
				SetTextStyle(newStyle);
			}
		}

		/// <summary>
		/// The unquoted style name wins over the quoted font file, and whichever is used serves as
		/// both style name and font file. When both are empty, the current style stays.
		/// </summary>
		private void ReadFontExtendedAscii() {
			DxfTextStyle newTextStyle = null;
			string textStyleName = streamReader.ReadUnquotedToken();
			streamReader.SkipWhitespace();
			string fontFile = streamReader.ReadQuotedToken();
			if (!string.IsNullOrEmpty(textStyleName)) {
				newTextStyle = new DxfTextStyle(textStyleName, textStyleName);
			} else if (!string.IsNullOrEmpty(fontFile)) {
				newTextStyle = new DxfTextStyle(fontFile, fontFile);
			}
			if (newTextStyle != null) {
				SetTextStyle(newTextStyle);
			}
		}

		/// <summary>
		/// Deduplicates before registering. If the name exists with the same fonts, the existing
		/// style is reused. If the name exists with different fonts, a suffix with the current
		/// style count is added, so "ROMANS" with 3 styles becomes "ROMANS_3". If the name is new,
		/// any style with the same fonts is reused, and otherwise the style is added.
		/// </summary>
		private void SetTextStyle(DxfTextStyle style) {
			DxfTextStyle existingTextStyle;
			if (model.TextStyles.TryGetValue(style.Name, out existingTextStyle)) {
				if (IsSameFont(style, existingTextStyle)) {
					style = existingTextStyle;
				} else {
					style.Name = style.Name + $"_{model.TextStyles.Count}";
					model.TextStyles.Add(style);
				}
			} else {
				bool existing = false;
				foreach (DxfTextStyle ts in model.TextStyles) {
					if (IsSameFont(ts, style)) {
						existing = true;
						style = ts;
						break;
					}
				}
				if (!existing) {
					model.TextStyles.Add(style);
				}
			}
			textStyle = style;
		}

		/// <summary>
		/// Compares only the font file and big-font file; style names play no part.
		/// </summary>
		private static bool IsSameFont(
			DxfTextStyle first, DxfTextStyle second
			) {
			return
				second.FontFilename == first.FontFilename &&
				second.ShxBigFontFilename == first.ShxBigFontFilename;
		}

		/// <summary>
		/// Reads the vertices as a triangle strip: n vertices give n - 2 faces, face i using
		/// vertices i, i+1 and i+2. Five vertices give (0,1,2), (1,2,3) and (2,3,4); fewer than
		/// three give no faces.
		/// </summary>
		private void ReadPolytriangle(Func<Point2D> pointReader) {
			int vertexCount = streamReader.ReadCount();
			var polyfaceMesh = new DxfPolyfaceMesh();
			for (int i = 0; i < vertexCount; ++i) {
				Point2D point2D = TransformPoint(pointReader());
				Point3D posVec = (Point3D)point2D;
				var vertex = new DxfVertex3D(posVec);
                polyfaceMesh.Vertices.Add(vertex);
			}
			int faceCount = vertexCount - 2;
			for (var i = (short)0; i < faceCount; ++i) {
				var face = new DxfMeshFace(i, (short)(i + 1), (short)(i + 2));
				polyfaceMesh.Faces.Add(face);
			}
			AddEntity(polyfaceMesh);
		}

		/// <summary>
		/// Same strip layout as ReadPolytriangle, but each point is followed by a 32-bit RGBA value
		/// that colors that vertex, split the same way as in ReadColorRgba.
		/// </summary>
		private void ReadGouraudPolytriangle(Func<Point2D> pointReader) {
			int vertexCount = streamReader.ReadCount();
			var polyfaceMesh = new DxfPolyfaceMesh();
			for (int i = 0; i < vertexCount; ++i) {
				Point2D point2D = TransformPoint(pointReader());
				Point3D posVec = (Point3D)point2D;
				var vertex = new DxfVertex3D(posVec);
				uint rgb = streamReader.ReadUInt32();
				ApplyRgbColor(vertex, rgb);
                polyfaceMesh.Vertices.Add(vertex);
			}
			int faceCount = vertexCount - 2;
			for (var i = (short)0; i < faceCount; ++i) {
				var face = new DxfMeshFace(i, (short)(i + 1), (short)(i + 2));
				polyfaceMesh.Faces.Add(face);
			}
			AddEntity(polyfaceMesh);
		}

		/// <summary>
		/// The stored count is two less than the number of vertices and equal to the number of
		/// strip faces: a count of 3 reads 5 vertices and builds 3 faces. A 32-bit value after the
		/// count, and per vertex a normal point and a 32-bit value, are read only to stay aligned.
		/// </summary>
		private void ReadMeshVertices() {
			int vertexCount = streamReader.ReadCount();
			int extendedVertexCount = vertexCount + 2;
			streamReader.ReadInt32();
			var polyfaceMesh = new DxfPolyfaceMesh();
			for (var i = 0; i < extendedVertexCount; ++i) {
				Point2D point2D = streamReader.ReadIntPoint();
				var vertex = new DxfVertex3D((Point3D)TransformPoint(point2D));
				var normal = streamReader.ReadIntPoint();
				streamReader.ReadInt32();
				var rgb = streamReader.ReadUInt32();
				ApplyRgbColor(vertex, rgb);
                polyfaceMesh.Vertices.Add(vertex);
			}
			var faceCount = (short)vertexCount;
			for (var i = (short)0; i < faceCount; ++i) {
				var face = new DxfMeshFace(i, (short)(i + 1), (short)(i + 2));
				polyfaceMesh.Faces.Add(face);
			}
			AddEntity(polyfaceMesh);
		}

		private void ReadLine(Func<Point2D> pointReader) {
			// C# evaluates arguments left to right, so the second endpoint is decoded relative to
			// the first.
			AddEntity(new DxfLine(TransformPoint(pointReader()), TransformPoint(pointReader())));
		}

		private void ReadLineAscii() {
			// ASCII points are absolute and bypass TransformPoint, so currentPoint is left
			// unchanged.
			AddEntity(new DxfLine(streamReader.ReadTextPoint(), streamReader.ReadTextPoint()));
		}

		private void ReadLines(Func<Point2D> pointReader) {
			// The count is a single byte, so one record holds 1 to 255 lines; zero is rejected.
			int lineCount = streamReader.ReadRawByte();
			if (lineCount == 0) {
				throw new Exception("Unexpected line count of 0.");
			}
			for (var i = 0; i < lineCount; ++i) {
				AddEntity(new DxfLine(TransformPoint(pointReader()), TransformPoint(pointReader())));
			}
		}

		/// <summary>
		/// Each vertex is relative to the one before, and currentPoint ends at the last vertex.
		/// </summary>
		private void ReadPolyline(Func<Point2D> pointReader) {
			int vertexCount = streamReader.ReadCount();
			var polyLine = new DxfLwPolyline();
			for (var i = 0; i < vertexCount; ++i) {
				polyLine.Vertices.Add(new DxfLwPolyline.Vertex(TransformPoint(pointReader())));
			}
			AddEntity(polyLine);
		}

		private void ReadPolylineAscii() {
			int vertexCount = streamReader.ReadTextInt();
			var polyLine = new DxfLwPolyline();
			for (var i = 0; i < vertexCount; ++i) {
				polyLine.Vertices.Add(new DxfLwPolyline.Vertex(streamReader.ReadTextPoint()));
			}
			AddEntity(polyLine);
		}

		/// <summary>
		/// All per-polygon vertex counts come before any points. Each polygon becomes one polyline
		/// boundary path of a single hatch, and relative decoding carries on from one polygon into
		/// the next.
		/// </summary>
		private void ReadPolygonSet(Func<Point2D> pointReader) {
			int polyCount = streamReader.ReadCount();
			var vertexCounts = new List<int>();
			for (int i = 0; i < polyCount; ++i) {
				vertexCounts.Add(streamReader.ReadCount());
			}
			var hatch = new DxfHatch();
			for (int i = 0; i < polyCount; ++i) {
				var vertexCount = vertexCounts[i];
				var boundaryPath = new BoundaryPath(BoundaryPathType.Polyline);
				boundaryPath.PolylineData = new Polyline();
				hatch.BoundaryPaths.Add(boundaryPath);
				Polyline boundaryPathPolyLine = boundaryPath.PolylineData;
				for (var j = 0; j < vertexCount; ++j) {
					var vertex = new Vertex(TransformPoint(pointReader()));
					boundaryPathPolyLine.Vertices.Add(vertex);
				}
			}
			AddEntity(hatch);
		}

		/// <summary>
		/// Only the center is relative; the 16-bit radius is used as read.
		/// </summary>
		private void ReadCircleShort() {
			Point2D center = TransformPoint(streamReader.ReadShortPoint());
			var radius = streamReader.ReadUInt16();
			AddEntity(new DxfCircle(center, radius));
		}

		private void ReadCircle() {
			Point2D point2D = streamReader.ReadIntPoint();
			Point2D center = TransformPoint(point2D);
			var radius = streamReader.ReadUInt32();
			AddEntity(new DxfCircle(center, radius));
		}

		/// <summary>
		/// Object-initializer assignments run in textual order, which matches the stream: center,
		/// radius, start angle, end angle.
		/// </summary>
		private void ReadArc() {
			AddEntity(
				new DxfArc {
					Center = (Point3D)TransformPoint(streamReader.ReadIntPoint()),
					Radius = streamReader.ReadUInt32(),
					StartAngle = streamReader.ReadAngle16(),
					EndAngle = streamReader.ReadAngle16()
				}
			);
		}

		private void ReadArcAscii() {
			var arc = new DxfArc {
				Center = (Point3D)streamReader.ReadTextPoint(),
				Radius = streamReader.ReadTextInt()
			};
			streamReader.SkipWhitespace();
			arc.StartAngle = streamReader.ReadTextAngle();
			arc.EndAngle = streamReader.ReadTextAngle();
			AddEntity(arc);
		}

		private void ReadText() {
			DxfText text = CreateText();
			text.AlignmentPoint1 = (Point3D)TransformPoint(streamReader.ReadIntPoint());
			_ = HasWideWidthFactor;
			_ = UsesWideWidthFactor;
			string value = streamReader.ReadString();
			value = EscapeText(value);
			text.Text = value ?? "";
			AddEntity(text);
		}

		private void ReadTextWithOptions() {
			DxfText text = CreateText();
			text.AlignmentPoint1 = (Point3D)TransformPoint(streamReader.ReadIntPoint());
			string value = streamReader.ReadString();
			value = EscapeText(value);
			// Each list's stored count is one more than its number of entries, so a stored 4 reads
			// 3 offsets.
			var charCount = streamReader.ReadCount() - 1;
			var charOffsets = new List<int>();
			for (int i = 0; i < charCount; ++i) {
				charOffsets.Add(streamReader.ReadCount());
			}
			var charWidthCount = streamReader.ReadCount() - 1;
			var charWidths = new List<int>();
			for (int i = 0; i < charWidthCount; ++i) {
				charWidths.Add(streamReader.ReadCount());
			}
			// The four corner points are discarded, but passing them through TransformPoint still
			// moves currentPoint, so the next relative point continues from the last corner.
			for (int i = 0; i < 4; ++i) {
				TransformPoint(streamReader.ReadIntPoint());
			}
			if (version >= DwfVersion.V_6_0) {
				// Version 6.0 streams add a glyph index list with the same count-plus-one
				// encoding, capped at 65535 entries.
				int glyphDefIndexCount = streamReader.ReadCount() - 1;
				if (glyphDefIndexCount > ushort.MaxValue) {
					throw new Exception("Glyph def index count in range text record too large.");
				}
				for (int i = 0; i < glyphDefIndexCount; ++i) {
					_ = streamReader.ReadCount();
				}
			}
			_ = HasWideWidthFactor;
			_ = UsesWideWidthFactor;
			text.Text = value ?? "";
			AddEntity(text);
		}

		/// <summary>
		/// Builds bottom-left attached MText whose height and x-axis direction come from the
		/// current font state.
		/// </summary>
		private DxfMText CreateMText() {
			return new DxfMText {
				AttachmentPoint = AttachmentPoint.BottomLeft,
				Height = textHeight,
				XAxis = Vector3D.FromAngle(textRotation)
			};
		}

		/// <summary>
		/// A throwaway TextStyle with height 1 resolves the font. For TrueType fonts the height is
		/// divided by 144 times the metrics scale factor: a scale factor of 0.5 gives 1/72, so
		/// textHeight 720 becomes 10. Unresolved or non-TrueType fonts keep textHeight as is.
		/// </summary>
		private DxfText CreateText() {
			IDxfFont font = new TextStyle(model) {
				FontName = textStyle.FontName, BigFontFilename = textStyle.ShxBigFontFilename,
				Height = 1
			}.Font;
			double heightFactor = font == null || !font.IsTrueTypeFont
				                      ? 1
				                      : 1d / (72 * 2d * ((FontTextElement)font.Metrics).ScaleFactor);
			return new DxfText {
				Style = textStyle,
				Height = textHeight * heightFactor,
				Rotation = textRotation,
				ObliqueAngle = textObliqueAngle,
				WidthFactor = textWidthFactor
			};
		}

		/// <summary>
		/// Each point becomes its own DxfPoint, decoded relative to the previous one.
		/// </summary>
		private void ReadPoints(Func<Point2D> pointReader) {
			int pointCount = streamReader.ReadCount();
			for (var i = 0; i < pointCount; ++i) {
				var point = new DxfPoint();
				point.Position = (Point3D)TransformPoint(pointReader());
				AddEntity(point);
			}
		}

		private void ReadPointsAscii() {
			int pointCount = streamReader.ReadTextInt();
			for (var i = 0; i < pointCount; ++i) {
				DxfPoint point = new DxfPoint();
				point.Position = (Point3D)streamReader.ReadTextPoint();
				AddEntity(point);
			}
		}

		/// <summary>
		/// A single byte, so only color indices 0 to 255 can be set this way.
		/// </summary>
		private void ReadColorIndex() {
			color = Color.CreateFromColorIndex((short)streamReader.ReadRawByte());
		}

		private void ReadColorIndexAscii() {
			streamReader.SkipWhitespace();
			color = Color.CreateFromColorIndex((short)streamReader.ReadTextInt());
		}

		/// <summary>
		/// The larger radius becomes the major axis. When the y radius is larger, a quarter-turn
		/// bias rotates the major axis, and the start and end angles are shifted back by the same
		/// amount before conversion to parameters. With rx 10 and ry 20: major length 20, ratio
		/// 0.5, bias π/2, and the major axis points along the rotation angle plus π/2.
		/// </summary>
		private void ReadEllipse() {
			var ellipse = new DxfEllipse();
			ellipse.Center = (Point3D)TransformPoint(streamReader.ReadIntPoint());
			var radiusX = streamReader.ReadUInt32();
			var radiusY = streamReader.ReadUInt32();
			double majorAxisLength = Math.Max(radiusX, radiusY);
			// Dividing by a double gives a fractional ratio even though both radii are unsigned
			// integers.
			var minorToMajorRatio = Math.Min(radiusX, radiusY) / majorAxisLength;
			var angleBias = radiusX >= radiusY ? 0 : Math.PI / 2;
			ellipse.StartParameter =
				DxfEllipse.AngleToParameter(
					streamReader.ReadAngle16() - angleBias, minorToMajorRatio
					);
			ellipse.EndParameter =
				DxfEllipse.AngleToParameter(
					streamReader.ReadAngle16() - angleBias, minorToMajorRatio
					);
			var angle = streamReader.ReadAngle16();
			ellipse.MajorAxisEndPoint = Vector3D.FromAngle(angle + angleBias) * majorAxisLength;
			ellipse.MinorToMajorRatio = minorToMajorRatio;
			AddEntity(ellipse);
		}

		private void ReadEllipseAscii() {
			var ellipse = new DxfEllipse();
			streamReader.SkipWhitespace();
			ellipse.Center = (Point3D)streamReader.ReadTextPoint();
			streamReader.SkipWhitespace();
			var xRadius = streamReader.ReadTextInt();
			var yRadius = streamReader.ReadTextInt();
			// Absolute values are taken, so negative text radii behave like their positive
			// counterparts.
			double majorAxisLength = Math.Max(Math.Abs(xRadius), Math.Abs(yRadius));
			var minorToMajorRatio = Math.Min(Math.Abs(xRadius), Math.Abs(yRadius)) / majorAxisLength;
			var angleBias = Math.Abs(xRadius) >= Math.Abs(yRadius) ? 0 : Math.PI / 2;
			streamReader.SkipWhitespace();
			ellipse.StartParameter =
				DxfEllipse.AngleToParameter(streamReader.ReadTextAngle() - angleBias, minorToMajorRatio);
			ellipse.EndParameter =
				DxfEllipse.AngleToParameter(streamReader.ReadTextAngle() - angleBias, minorToMajorRatio);
			streamReader.SkipWhitespace();
			var angle = streamReader.ReadTextAngle();
			ellipse.MajorAxisEndPoint = Vector3D.FromAngle(angle + angleBias) * majorAxisLength;
			ellipse.MinorToMajorRatio = minorToMajorRatio;
			AddEntity(ellipse);
		}

		private void ReadLineWeight() {
			lineWeight = streamReader.ReadUInt16();
		}

		private void ReadLineWeightAscii() {
			streamReader.SkipWhitespace();
			lineWeight = streamReader.ReadTextInt();
		}

		/// <summary>
		/// Sets the origin absolutely, so the next relative point is measured from it; x is read
		/// before y by argument order.
		/// </summary>
		private void ReadOrigin() {
			currentPoint = new Vector2D(streamReader.ReadUInt32(), streamReader.ReadUInt32());
		}

		private void ReadMarkerSize() {
			markerSize = streamReader.ReadUInt32();
		}

		private void ReadMarkerSizeAscii() {
			markerSize = streamReader.ReadTextInt();
		}

		/// <summary>
		/// Builds a clamped cubic spline from a start point plus three control points per segment.
		/// Knots are four 0s, then three copies of each inner segment number, then four copies of
		/// the segment count. For two segments that gives 0,0,0,0,1,1,1,2,2,2,2: 11 knots for 7
		/// control points, which is control points plus degree plus one.
		/// </summary>
		private void ReadBezier() {
			var controlPointCount = streamReader.ReadCount();
			var spline = new DxfSpline(3);
			Point2D point = TransformPoint(streamReader.ReadIntPoint());
			spline.ControlPoints.Add((Point3D)point);
			var knot = 0;
			for (var i = 0; i < 4; ++i) {
				spline.Knots.Add(knot);
			}
			++knot;
			for (var i = 0; i < controlPointCount; ++i) {
				for (var j = 0; i > 0 && j < 3; ++j) {
					spline.Knots.Add(knot);
				}
				knot = i + 1;
				spline.ControlPoints.Add((Point3D)TransformPoint(streamReader.ReadIntPoint()));
				spline.ControlPoints.Add((Point3D)TransformPoint(streamReader.ReadIntPoint()));
				spline.ControlPoints.Add((Point3D)TransformPoint(streamReader.ReadIntPoint()));
			}
			for (var i = 0; i < 4; ++i) {
				spline.Knots.Add(knot);
			}
			AddEntity(spline);
		}

		private void ReadColorMap() {
			// A stored count of 0 means a full 256-entry palette.
			int colorCount = streamReader.ReadRawByte();
			if (colorCount == 0) {
				colorCount = 256;
			}
			colorMap = new ArgbColor[colorCount];
			for (var i = 0; i < colorCount; ++i) {
				var rgb = new ArgbColor(streamReader.ReadUInt32());
				colorMap[i] = rgb;
			}
		}

		private void ReadColorMapAscii() {
			streamReader.SkipWhitespace();
			var colorCount = streamReader.ReadTextInt();
			if (colorCount > 0) {
				var colors = new List<ArgbColor>();
				streamReader.SkipWhitespace();
				for (var i = 0; i < colorCount; ++i) {
					// Each component is cast to a byte, so out-of-range text values wrap, for
					// example 300 becomes 44. The stream order is r, g, b, a.
					var r = (byte)streamReader.ReadTextInt();
					var g = (byte)streamReader.ReadTextInt();
					var b = (byte)streamReader.ReadTextInt();
					var a = (byte)streamReader.ReadTextInt();
					var argbColor = new ArgbColor(a, r, g, b);
					colors.Add(argbColor);
				}
				colorMap = colors.ToArray();
			} else {
				colorMap = null;
			}
		}

		/// <summary>
		/// Decodes a 1-bit image placed between two relative corner points, with its own palette
		/// and a payload size that must match the scan lines exactly.
		/// </summary>
		private void ReadImage() {
			var pixelWidth = streamReader.ReadUInt16();
			var pixelHeight = streamReader.ReadUInt16();
			var blockBegin = TransformPoint(streamReader.ReadIntPoint());
			var blockEnd = TransformPoint(streamReader.ReadIntPoint());
			var pathId = streamReader.ReadInt32();
			int colorCount = streamReader.ReadRawByte();
			if (colorCount == 0) {
				colorCount = 256;
			}
			var colors = new ArgbColor[colorCount];
			for (var i = 0; i < colorCount; ++i) {
				var argbColor = new ArgbColor(streamReader.ReadUInt32());
				colors[i] = argbColor;
			}
			var payloadSize = streamReader.ReadInt32();
			// Scan lines are padded to whole bytes: a width of 10 needs 2 bytes per line, so a
			// height of 3 requires a payload of 6.
			var scanLineSize = (pixelWidth + 7) / 8;
			var expectedSize = scanLineSize * pixelHeight;
			if (payloadSize != expectedSize) {
				throw new Exception("Encoded image data size mismatch.");
			}
			var bitmap = new GdiBitmap(new System.Drawing.Bitmap(pixelWidth, pixelHeight));
			bitmap.LockBits();
			try {
				for (var y = 0; y < pixelHeight; ++y) {
					for (var sliceIndex = 0; sliceIndex < scanLineSize; ++sliceIndex) {
						byte @byte = streamReader.ReadRawByte();
						for (var bitIndex = 0; bitIndex < 8; ++bitIndex) {
							// Bits are taken least significant first, so bit b of byte k is pixel
							// 8k + b; padding bits past the width are skipped.
							var x = (sliceIndex << 3) + bitIndex;
							if (x >= pixelWidth) {
								continue;
							}
							var index = (@byte >> bitIndex) & 1;
							bitmap.SetArgb(x, y, colors[index]);
						}
					}
				}
			} finally {
				// Unlocking in finally releases the bitmap even when a read throws partway
				// through.
				bitmap.UnlockBits();
			}
			// The pixel size is the corner span divided by the pixel count: a 100-unit span over
			// 10 pixels gives 10 units per pixel.
			Vector2D dim = blockEnd - blockBegin;
			var imageDefinition =
				new DxfImageDef(model) {
					Filename = $"{pathId}.png",
					Size = new Size2D(pixelWidth, pixelHeight),
					DefaultPixelSize = new Size2D(
						dim.X / pixelWidth, dim.Y / pixelHeight
						)
				};
			imageDefinition.SetBitmap(bitmap);
			model.Images.Add(imageDefinition);
			images[pathId] = imageDefinition;
			var image = new DxfImage(imageDefinition){
				InsertionPoint = (Point3D)blockBegin,
				Size = imageDefinition.Size
			};
			AddEntity(image);
		}

		/// <summary>
		/// Creates a block for the path id and swaps the entity target so a nested opcode loop
		/// fills the block. The previous target is restored when that loop ends at a closing byte.
		/// </summary>
		private void ReadBlock() {
			var pathId = streamReader.ReadUInt16();
			var path = new DxfBlock(CreateBlockName("Path_vbp", pathId));
			model.Blocks.Add(path);
			Point2D point2D = TransformPoint(streamReader.ReadIntPoint());
			path.BasePoint = (Point3D)point2D;
			var colorCount = streamReader.ReadUInt32();
			blockInstances[pathId] = new DwfBlockInstance(pathId, path, colorCount);
			IList<DxfEntity> oldEntities = entities;
			entities = path.Entities;
			ReadOpcodes();
			entities = oldEntities;
		}

		/// <summary>
		/// Keeps drawing new hashes from the model until the generated name is not already an
		/// anonymous block name.
		/// </summary>
		private string CreateBlockName(string prefix, int value) {
			uint anonymousBlockHash = model.NextBlockHash();
			string name = $"{StringLookup.GetString(70778)}{prefix}{value}{StringLookup.GetString(70767)}{anonymousBlockHash}{StringLookup.GetString(70765)}";
			while (model.AnonymousBlocks.Contains(name)) {
				anonymousBlockHash = model.NextBlockHash();
				name = $"{StringLookup.GetString(70778)}{prefix}{value}{StringLookup.GetString(70767)}{anonymousBlockHash}{StringLookup.GetString(70765)}";
			}
			return name;
		}

		/// <summary>
		/// Expects a six-character token such as "V06.00", which is stored as 600 on the current
		/// object node.
		/// </summary>
		private void ReadObjectVersion() {
			string versionString = streamReader.ReadQuotedToken();
			byte outMajor;
			byte outMinor;
			if (versionString.Length != 6 || versionString[0] != 'V' || versionString[3] != '.' || !byte.TryParse(
				    versionString.Substring(1, 2), out outMajor
				    ) || !byte.TryParse(versionString.Substring(4, 2), out outMinor)) {
				throw new Exception("Invalid DWF version string.");
			}
			objectNode.Parent = (DwfVersion)(ushort)(outMajor * 100 + outMinor);
		}

		/// <summary>
		/// Reads an object name, then optionally four parenthesized rows of four floats. Each row
		/// fills indices [0..3, row] of the shared transform, and without a matrix the previously
		/// read values are assigned.
		/// </summary>
		private void ReadObjectTransform() {
			objectNode.Name = streamReader.ReadUnquotedToken();
			streamReader.SkipWhitespace();
			if (streamReader.ReadRawByte() == '(') {
				for (var row = 0; row < 4; ++row) {
					var col = 0;
					if (streamReader.ReadRawByte() != '(') {
						throw new Exception("Unexpected matrix syntax in DWF.");
					}
					var value = streamReader.ReadTextFloat();
					transform[col, row] = value;
					++col;
					for (; col < 4; ++col) {
						streamReader.SkipWhitespace();
						value = streamReader.ReadTextFloat();
						transform[col, row] = value;
					}
					if (streamReader.ReadRawByte() != ')') {
						throw new Exception("Unexpected matrix syntax in DWF.");
					}
					streamReader.SkipWhitespace();
				}
				if (streamReader.ReadRawByte() != ')') {
					throw new Exception("Unexpected matrix syntax in DWF.");
				}
			}
			objectNode.Transform = transform;
		}
		#endregion

		#region Private Methods 

		private bool HasWideWidthFactor => (textFlags & DwfTextFlags.HasWideWidthFactor) != 0;

		private bool UsesWideWidthFactor => (textFlags & DwfTextFlags.HasWideWidthFactor) != 0;

		private static char ToFlagChar(bool flag) {
			if (!flag) {
				return '0';
			}
			return '1';
		}

		/// <summary>
		/// The single path by which drawing readers add entities, so every entity gets the current
		/// attributes and goes to the current target list.
		/// </summary>
		private void AddEntity(DxfEntity entity) {
			PrepareEntity(entity);
			entities.Add(entity);
		}

		private void PrepareEntity(DxfEntity entity) {
			ApplyColor(entity);
			entity.Visible = visible;
		}

		private void ApplyColor(DxfEntity entity) {
			entity.Color = EntityColor.CreateFrom(color);
			entity.Transparency = transparency;
		}

		/// <summary>
		/// Splits the value the same way as ReadColorRgba but colors only the given entity, leaving
		/// the reader's current color and transparency untouched.
		/// </summary>
		private void ApplyRgbColor(DxfEntity entity, uint rgba) {
			entity.Color = EntityColor.CreateFromRgb((int)rgba & 0x00FFFFFF);
			entity.Transparency = Transparency.Create((byte)(rgba >> 24));
		}

		/// <summary>
		/// Replaces every backslash with two hyphens, so "a\b" becomes "a--b"; all other characters
		/// are copied unchanged.
		/// </summary>
		private static string EscapeText(string source) {
			var stringBuilder = new StringBuilder();
			foreach (char c in source) {
				if (c == '\\') {
					stringBuilder.Append("--");
				} else {
					stringBuilder.Append(c);
				}
			}
			source = stringBuilder.ToString();
			return source;
		}
		#endregion
	}
}
