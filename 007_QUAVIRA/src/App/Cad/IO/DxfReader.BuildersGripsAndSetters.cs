/*
 * Holds the data classes that gather entity tag values, the readers for dynamic block grip objects
 * and related objects, and the setters that copy header values into the drawing. The entity data
 * classes start from defaults, so a tag that never appears still leaves a usable value; a few
 * properties are computed from polyline and vertex flag bits. Most dynamic block readers cast the
 * builder's object, let a shared routine read the base part, check a subclass marker string, and
 * then loop over group codes until a 0 or 100 code. A code that a reader does not handle itself is
 * offered to the object's TryReadCommonGroup. HeaderFieldSetters unboxes each header value into a
 * typed property on the DxfHeader, the reader or the model summary, and defers handle lookups to
 * post-process actions.
 */
using System;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects.DynamicBlock;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
   /// <summary>
   /// Reader of CAD drawings in Dxf format.
   /// </summary>
   public partial class DxfReader : IDisposable
	{
      #region DXF structures

      /// <summary>
      /// A dictionary together with one of its entries and a key.
      /// </summary>
      private class DictionaryEntryContext
      {
         #region public DictionaryEntryContext(DxfDictionary dictionary, DxfDictionaryEntry entry, string key)
         /// <summary>
         /// Construct for a given dictionary, entry and key.
         /// </summary>
         /// <param name="dictionary"></param>
         /// <param name="entry"></param>
         /// <param name="key"></param>
         public DictionaryEntryContext( DxfDictionary dictionary, DxfDictionaryEntry entry, string key )
         {
            // The three values are set only here and the class exposes them only through getters,
            // so a context keeps the same dictionary, entry and key for its whole life.
            this.dictionary = dictionary;
            this.entry = entry;
            this.key = key;
         }

         #endregion
         #region public DxfDictionary Dictionary
         /// <summary>
         /// The <see cref="DxfDictionary"/> containing the <see cref="DxfDictionaryEntry"/>.
         /// </summary>
         public DxfDictionary Dictionary
         {
            get { return dictionary; }
         }
         private DxfDictionary dictionary;
         #endregion
         #region public DxfDictionaryEntry Entry
         /// <summary>
         /// The <see cref="DxfDictionaryEntry"/> in the <see cref="DxfDictionary"/>.
         /// </summary>
         public DxfDictionaryEntry Entry
         {
            get { return entry; }
         }
         private DxfDictionaryEntry entry;
         #endregion
         #region public string Key
         /// <summary>
         /// The key belonging to the <see cref="DxfDictionaryEntry"/>.
         /// </summary>
         public string Key
         {
            get { return key; }
         }
         private string key;
         #endregion
      }

      #endregion

      #region DXF builders

      /// <summary>
      /// Collects the properties that every entity shares while its tags are read. Each field
      /// starts with the value that applies when its tag is missing, so the entity can be built
      /// from this object whether or not the tag appeared.
      /// </summary>
      private class CommonEntityData
      {
         /// <summary>
         /// The handle stays 0 until a handle tag sets it.
         /// </summary>
         private ulong handle;
         private string layerName;
         private string linetypeName;

         internal ulong Handle
         {
            get { return handle; }
            set { handle = value; }
         }
         internal string LayerName
         {
            get { return layerName; }
            set { layerName = value; }
         }
         internal string LinetypeName
         {
            get { return linetypeName; }
            set { linetypeName = value; }
         }
         internal double LinetypeScale
         {
            get { return linetypeScale; }
            set { linetypeScale = value; }
         }
         /// <summary>
         /// Starts at 1, so an entity without a linetype scale tag keeps a factor of 1 rather than
         /// 0.
         /// </summary>
         private double linetypeScale = 1;
         internal bool IsVisible
         {
            get { return isVisible; }
            set { isVisible = value; }
         }
         /// <summary>
         /// Entities are visible unless a tag clears this.
         /// </summary>
         private bool isVisible = true;
         internal EntityColor Color
         {
            get { return color; }
            set { color = value; }
         }
         /// <summary>
         /// Colour and transparency both start as ByLayer, so an entity without these tags follows
         /// its layer.
         /// </summary>
         private EntityColor color = EntityColor.ByLayer;
         internal Transparency Transparency
         {
            get { return transparency; }
            set { transparency = value; }
         }
         /// <summary>
         /// Paper space starts false, so an entity without this tag is kept in model space.
         /// </summary>
         private Transparency transparency = Transparency.ByLayer;
         internal bool PaperSpace
         {
            get { return paperSpace; }
            set { paperSpace = value; }
         }
         private bool paperSpace;
         internal short LineWeight
         {
            get { return lineWeight; }
            set { lineWeight = value; }
         }
         /// <summary>
         /// Starts at -1, not 0, so a missing lineweight tag stays apart from an explicit
         /// lineweight of 0.
         /// </summary>
         private short lineWeight = -1;
         /// <summary>
         /// Stays null until ExtendedData is first read, so entities with no extended data never
         /// allocate a collection.
         /// </summary>
         private DxfExtendedDataCollection extendedData;
         internal DxfExtendedDataCollection ExtendedData
         {
            get
            {
               // The collection is created by any read of the property, even one that adds
               // nothing, and from then on ApplyExtendedData hands over that collection, even when
               // it is empty.
               if (extendedData == null)
               {
                  extendedData = new DxfExtendedDataCollection();
               }
               return extendedData;
            }
         }
         /// <summary>
         /// Passes the collection to the entity only if ExtendedData was read at least once;
         /// otherwise the entity's extended data is left untouched.
         /// </summary>
         internal void ApplyExtendedData(DxfEntity entity)
         {
            if (extendedData != null)
            {
               entity.SetExtendedData(extendedData);
            }
         }
      }

      /// <summary>
      /// Adds the polyline header values and reads its flag word through a set of bit tests. Every
      /// Boolean property below is computed from Flags alone, so setting Flags once updates all of
      /// them.
      /// </summary>
      private class PolylineData : CommonEntityData
      {
         private double thickness;
         /// <summary>
         /// Starts as the Z axis, so a polyline without an extrusion tag lies in the XY plane of
         /// the world coordinate system.
         /// </summary>
         private Vector3D extrusionDirection = Vector3D.ZAxis;
         private double defaultEndWidth;
         private double defaultStartWidth;
         private double elevation;
         private PolylineFlags flags;
         private SplineType splineType;
         private ushort mVertexCount;
         private ushort nVertexCount;
         private ushort mSurfaceDensity;
         private ushort nSurfaceDensity;

         public double DefaultStartWidth
         {
            get { return defaultStartWidth; }
            set { defaultStartWidth = value; }
         }
         public double DefaultEndWidth
         {
            get { return defaultEndWidth; }
            set { defaultEndWidth = value; }
         }
         public double Thickness
         {
            get { return thickness; }
            set { thickness = value; }
         }
         public PolylineFlags Flags
         {
            get { return flags; }
            set { flags = value; }
         }
         public bool Closed
         {
            // Each of these properties tests a single bit. With Flags set to Is3DPolyline |
            // Closed, for example, Closed and Is3DPolyline are true and IsPolygonMesh is false.
            get { return (flags & PolylineFlags.Closed) != 0; }
         }
         public bool PlineGen
         {
            get { return (flags & PolylineFlags.Plinegen) != 0; }
         }
         public bool Closed2
         {
            // Tests the flag that closes a polygon mesh in its N direction. The M direction is
            // tested through Closed, which reads the general closed bit.
            get { return (flags & PolylineFlags.PolygonMeshClosedInNDirection) != 0; }
         }
         public bool Is3DPolyline
         {
            get { return (flags & PolylineFlags.Is3DPolyline) != 0; }
         }
         public bool IsPolygonMesh
         {
            get { return (flags & PolylineFlags.Is3DPolygonMesh) != 0; }
         }
         public bool IsPolyfaceMesh
         {
            get { return (flags & PolylineFlags.IsPolyfaceMesh) != 0; }
         }

         public bool IsThreeDimensional
         {
            // True when any one of the three 3D kinds is set. A plain 2D polyline with only Closed
            // or Plinegen set gives false.
            get { return (flags & (PolylineFlags.Is3DPolyline | PolylineFlags.Is3DPolygonMesh | PolylineFlags.IsPolyfaceMesh)) != 0; }
         }

         public bool IsSplineFit
         {
            get { return (flags & PolylineFlags.HasSplineFitVertices) != 0; }
         }

         /// <summary>
         /// The M and N counts and the surface densities are kept as unsigned 16-bit values, so
         /// they can never be negative.
         /// </summary>
         public ushort MVertexCount
         {
            get { return mVertexCount; }
            set { mVertexCount = value; }
         }
         public ushort NVertexCount
         {
            get { return nVertexCount; }
            set { nVertexCount = value; }
         }
         public ushort MSurfaceDensity
         {
            get { return mSurfaceDensity; }
            set { mSurfaceDensity = value; }
         }
         public ushort NSurfaceDensity
         {
            get { return nSurfaceDensity; }
            set { nSurfaceDensity = value; }
         }
         public SplineType SplineType
         {
            get { return splineType; }
            set { splineType = value; }
         }
         public double Elevation
         {
            get { return elevation; }
            set { elevation = value; }
         }
         public Vector3D ZAxis
         {
            get { return extrusionDirection; }
            set { extrusionDirection = value; }
         }
      }

      /// <summary>
      /// Adds the values of one vertex tag set. The same class serves 2D and 3D polyline vertices,
      /// polygon mesh vertices and polyface face records, and the flag tests below tell these kinds
      /// apart.
      /// </summary>
      private class VertexData : CommonEntityData
      {
         private Point3D location;
         private VertexFlags flags;
         private double startWidth;
         private double endWidth;
         private double bulge;
         private double tangentDirection;
         private short vertexIndex1;
         private short vertexIndex2;
         private short vertexIndex3;
         private short vertexIndex4;

         public Point3D Vertex
         {
            get { return location; }
            set { location = value; }
         }
         public VertexFlags VertexFlags
         {
            get { return flags; }
            set { flags = value; }
         }
         public bool IsControlPoint
         {
            get { return (flags & VertexFlags.SplineFrameControlPoint) != 0; }
         }
         public bool HasFlag64
         {
            get { return (flags & VertexFlags.Polygon3DMeshVertex) != 0; }
         }
         public bool HasFlag128
         {
            get { return (flags & VertexFlags.PolyfaceMeshVertex) != 0; }
         }
         public bool IsFace
         {
            // A face record has the polyface bit without the 3D mesh bit. Flags holding only
            // PolyfaceMeshVertex give true; flags holding PolyfaceMeshVertex together with
            // Polygon3DMeshVertex give false, because that combination marks a vertex that holds a
            // position.
            get { return HasFlag128 && !HasFlag64; }
         }
         public double StartWidth
         {
            get { return startWidth; }
            set { startWidth = value; }
         }
         public double TangentDirection
         {
            get { return tangentDirection; }
            set { tangentDirection = value; }
         }
         public double Bulge
         {
            get { return bulge; }
            set { bulge = value; }
         }
         public double EndWidth
         {
            get { return endWidth; }
            set { endWidth = value; }
         }
         public short VertexIndex1
         {
            get { return vertexIndex1; }
            set { vertexIndex1 = value; }
         }
         public short VertexIndex2
         {
            get { return vertexIndex2; }
            set { vertexIndex2 = value; }
         }
         public short VertexIndex3
         {
            get { return vertexIndex3; }
            set { vertexIndex3 = value; }
         }
         public short VertexIndex4
         {
            get { return vertexIndex4; }
            set { vertexIndex4 = value; }
         }

         /// <summary>
         /// Gets the polyface mesh vertex for a one-based index, ignoring the sign of the index.
         /// </summary>
         /// <param name="polyface"></param>
         /// <param name="index"></param>
         /// <returns>The polyface mesh vertex at the index, or null if the index lies beyond the vertices.</returns>
         public static DxfVertex3D GetPolyfaceVertex(DxfPolyfaceMesh polyface, int index)
         {
            // An index of -3 becomes 2, so with five vertices this returns Vertices[2]. An index
            // of 0 becomes -1 and fails the lower bound check.
            int vertexIndex = ToZeroBasedIndex(index);
            DxfVertex3D vertex = null;
            // An index past the end, or an index of zero, gives null rather than an exception.
            if (vertexIndex >= 0 && vertexIndex < polyface.Vertices.Count)
            {
               vertex = polyface.Vertices[vertexIndex];
            }
            return vertex;
         }

         /// <summary>
         /// Drops the sign and moves from one-based to zero-based: 1 and -1 both give 0, 4 gives 3,
         /// and 0 gives -1. System.Math.Abs throws OverflowException for int.MinValue, so that
         /// value never reaches the subtraction.
         /// </summary>
         public static short ToZeroBasedIndex(int index)
         {
            return (short)(System.Math.Abs(index) - 1);
         }
      }

      /// <summary>
      /// Collects the tag values of a dimension entity before the entity is built. Most fields are
      /// written by the reader and read back as-is; the fields with non-zero starting values cover
      /// tags that may never appear.
      /// </summary>
      private class DimensionData : CommonEntityData
      {
         private Point3D dimensionLineArcPoint;
         private Point3D textMiddlePoint;
         private AttachmentPoint attachmentPoint;
         private LineSpacingStyle lineSpacingStyle;
         /// <summary>
         /// The leaderLength factor defaults to 1, the normal defaults to the Z axis and the insertionScaleFactor
         /// defaults to (1, 1, 1), for tags that never appear.
         /// </summary>
         private double lineSpacingFactor = 1;
         private double measurement;
         private string text;
         private double horizontalDirection;
         /// <summary>
         /// Null means no measurement tag was read, which is kept apart from an explicit measurement of zero.
         /// </summary>
         private double? textRotation;
         private Vector3D zAxis = Vector3D.ZAxis;
         private Vector3D insertionScaleFactor = new Vector3D(1, 1, 1);
         private double obliqueAngle;
         /// <summary>
         /// Stays null until a dimension style is assigned.
         /// </summary>
         private DxfDimensionStyle dimensionStyle;
         /// <summary>
         /// Stored as the raw short from the file; no bit in it is interpreted inside this class.
         /// </summary>
         private short flags;
         private string blockName;
         private Point3D insertionPointWcs;
         private Point3D extensionLine1StartPoint;
         private Point3D extensionLine2StartPoint;
         private Point3D center2D;
         private Point3D arcDefinitionPoint;
         private double leaderLength;
         private double insertionRotation;
         private double rotation;

         public Point3D DimensionLineArcPoint
         {
            get { return dimensionLineArcPoint; }
            set { dimensionLineArcPoint = value; }
         }
         public Point3D TextMiddlePoint
         {
            get { return textMiddlePoint; }
            set { textMiddlePoint = value; }
         }
         public AttachmentPoint AttachmentPoint
         {
            get { return attachmentPoint; }
            set { attachmentPoint = value; }
         }
         public LineSpacingStyle LineSpacingStyle
         {
            get { return lineSpacingStyle; }
            set { lineSpacingStyle = value; }
         }
         public double LineSpacingFactor
         {
            get { return lineSpacingFactor; }
            set { lineSpacingFactor = value; }
         }
         public double Measurement
         {
            get { return measurement; }
            set { measurement = value; }
         }
         public string Text
         {
            get { return text; }
            set { text = value; }
         }
         public double HorizontalDirection
         {
            get { return horizontalDirection; }
            set { horizontalDirection = value; }
         }
         public double? TextRotation
         {
            get { return textRotation; }
            set { textRotation = value; }
         }
         public Vector3D ZAxis
         {
            get { return zAxis; }
            set { zAxis = value; }
         }
         public Vector3D InsertionScaleFactor
         {
            get { return insertionScaleFactor; }
            set { insertionScaleFactor = value; }
         }
         public double ObliqueAngle
         {
            get { return obliqueAngle; }
            set { obliqueAngle = value; }
         }
         public DxfDimensionStyle DimensionStyle
         {
            get { return dimensionStyle; }
            set { dimensionStyle = value; }
         }
         public short Flags
         {
            get { return flags; }
            set { flags = value; }
         }
         public string BlockName
         {
            get { return blockName; }
            set { blockName = value; }
         }
         public Point3D InsertionPointWcs
         {
            get { return insertionPointWcs; }
            set { insertionPointWcs = value; }
         }
         public Point3D ExtensionLine1StartPoint
         {
            get { return extensionLine1StartPoint; }
            set { extensionLine1StartPoint = value; }
         }
         public Point3D ExtensionLine2StartPoint
         {
            get { return extensionLine2StartPoint; }
            set { extensionLine2StartPoint = value; }
         }
         public Point3D Center2D
         {
            get { return center2D; }
            set { center2D = value; }
         }
         public Point3D ArcDefinitionPoint
         {
            get { return arcDefinitionPoint; }
            set { arcDefinitionPoint = value; }
         }
         public double LeaderLength
         {
            get { return leaderLength; }
            set { leaderLength = value; }
         }
         public double InsertionRotation
         {
            get { return insertionRotation; }
            set { insertionRotation = value; }
         }
         public double Rotation
         {
            get { return rotation; }
            set { rotation = value; }
         }
      }

      #endregion

      #region EDT_DYNAMIC_BLOCK

      /// <summary>
      /// Reads a visibility grip. ReadGrip reads the shared grip part first, so the grip's own
      /// subclass marker must be the current tag when it returns. The loop then reads tags until
      /// group code 0, which starts the next object, or 100, which starts the next subclass.
      /// </summary>
      private void ReadBlockVisibilityGrip(EvalGraphExpressionBinder builder)
      {
         // The cast throws InvalidCastException if the builder holds an object of another type,
         // which stops reading at a mismatch instead of filling the wrong object.
         DxfBlockVisibilityGrip visibilityGrip = (DxfBlockVisibilityGrip)builder.AsObject;
         ReadGrip(builder);
         // The marker string comes from StringLookup. ExpectString checks it against the current
         // tag, and AdvanceToken then moves onto the first tag of the subclass body.
         ExpectString(StringLookup.GetString(92645));
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            // When TryReadCommonGroup returns true, the loop does not advance the reader itself,
            // so the next pass starts at whatever tag that call left current. A code the grip does
            // not take is skipped, which keeps the loop from stopping on an unknown tag.
            if (!visibilityGrip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Same pattern as the visibility grip, with its own subclass marker. Every tag in the body
      /// goes through TryReadCommonGroup.
      /// </summary>
      private void ReadBlockRotationGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockRotationGrip rotationGrip = (DxfBlockRotationGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92637));
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (!rotationGrip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Same pattern again for the polar grip; only the marker string differs.
      /// </summary>
      private void ReadBlockPolarGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockPolarGrip polarGrip = (DxfBlockPolarGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92599));
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (!polarGrip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Reads a properties table grip. It has no marker of its own to check, so reading starts
      /// straight after ReadGrip.
      /// </summary>
      private void ReadBlockPropertiesTableGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockPropertiesTableGrip grip = (DxfBlockPropertiesTableGrip)builder.AsObject;
         ReadGrip(builder);
         // Unlike the other grip readers, this one checks no subclass marker. A subclass marker
         // left current by ReadGrip is stepped over before the loop starts.
         if (tagReader.GroupCode == 100)
         {
            AdvanceToken();
         }
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (!grip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Lookup grip: the same marker check and common group loop as the grips above.
      /// </summary>
      private void ReadBlockLookupGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockLookupGrip lookupGrip = (DxfBlockLookupGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92580));
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (!lookupGrip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Reads a linear grip whose only field of its own is a distance vector, split over group
      /// codes 140, 141 and 142.
      /// </summary>
      private void ReadBlockLinearGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockLinearGrip linearGrip = (DxfBlockLinearGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92560));
         AdvanceToken();
         // The components are gathered in a local vector and written once after the loop. A
         // component whose tag is missing keeps the value it got from new Vector3D().
         Vector3D distance = new Vector3D();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            switch (tagReader.GroupCode)
            {
               case 140:
                  // The cast unboxes the tag value, so it throws InvalidCastException if the tag
                  // was not read as a double.
                  distance.X = (double)tagReader.Value;
                  break;

               case 141:
                  distance.Y = (double)tagReader.Value;
                  break;

               case 142:
                  distance.Z = (double)tagReader.Value;
                  break;

               // Continue skips the AdvanceToken below because TryReadCommonGroup has already
               // handled the tag. Break falls through to AdvanceToken and skips a code nobody
               // recognised.
               default:
                  if (linearGrip.TryReadCommonGroup(this, builder))
                  {
                     continue;
                  }
                  break;
            }
            AdvanceToken();
         }
         // Assigned after the loop, so the grip sees the finished vector even when the three
         // components came in a different order.
         linearGrip.Distance = distance;
      }

      /// <summary>
      /// Reads a flip grip: an orientation vector split over codes 140 to 142, plus code 93 naming
      /// the node of the flip expression in the evaluation graph.
      /// </summary>
      private void ReadBlockFlipGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockFlipGrip flipGrip = (DxfBlockFlipGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92556));
         AdvanceToken();
         Vector3D orientation = new Vector3D();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            switch (tagReader.GroupCode)
            {
               case 140:
                  orientation.X = (double)tagReader.Value;
                  break;

               case 141:
                  orientation.Y = (double)tagReader.Value;
                  break;

               case 142:
                  orientation.Z = (double)tagReader.Value;
                  break;

               case 93:
                  // The 93 value is wrapped as a GraphNodeId, so only the node's identifier is
                  // stored here, not the node itself.
                  flipGrip.FlipExpression = new DxfEvalGraph.GraphNodeId((int)tagReader.Value);
                  break;

               default:
                  if (flipGrip.TryReadCommonGroup(this, builder))
                  {
                     continue;
                  }
                  break;
            }
            AdvanceToken();
         }
         flipGrip.Orientation = orientation;
      }

      /// <summary>
      /// Reads a purge preventer. It comes from a plain ObjectBuilder rather than an expression
      /// binder, so it calls AllocateExtensionData instead of ReadGrip before checking its marker.
      /// </summary>
      private void ReadBlockPurgePreventer(ObjectBuilder builder)
      {
         DxfBlockPurgePreventer purgePreventer = (DxfBlockPurgePreventer)builder.AsObject;
         purgePreventer.AllocateExtensionData(this, builder);
         ExpectString(StringLookup.GetString(92538));
         AdvanceToken();
         // Cleared before the tags are read. No code in this loop sets it, so it is still null
         // when this method returns.
         purgePreventer.DynamicBlock = null;
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (tagReader.GroupCode == 70)
            {
               // Group code 70 carries the version. The unboxing cast needs the value to have been
               // read as a short.
               purgePreventer.Version = (short)tagReader.Value;
            }
            else if (purgePreventer.TryReadCommonGroup(this, builder))
            {
               continue;
            }
            AdvanceToken();
         }
      }

      /// <summary>
      /// Reads block representation data. Code 70 gives the version, and code 340 gives the handle
      /// of the block it refers to.
      /// </summary>
      private void ReadBlockRepresentationData(DynamicBlockBuilder builder)
      {
         DxfBlockRepresentationData representationData = (DxfBlockRepresentationData)builder.AsObject;
         representationData.AllocateExtensionData(this, builder);
         ExpectString(StringLookup.GetString(92507));
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            switch (tagReader.GroupCode)
            {
               case 70:
                  representationData.Version = (short)tagReader.Value;
                  break;

               case 340:
                  // Only the raw handle is kept, and it goes on the builder, not on the object, so
                  // the block it names does not need to be loaded yet.
                  builder.BlockHandle = (ulong)tagReader.Value;
                  break;

               default:
                  if (representationData.TryReadCommonGroup(this, builder))
                  {
                     continue;
                  }
                  break;
            }
            AdvanceToken();
         }
      }

      /// <summary>
      /// Reads an alignment grip. The alignment vector is gathered from codes 140 to 142 in the
      /// same way as the linear grip's distance, and a missing component keeps its starting value.
      /// </summary>
      private void ReadBlockAlignmentGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockAlignmentGrip alignmentGrip = (DxfBlockAlignmentGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92479));
         AdvanceToken();
         Vector3D alignment = new Vector3D();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            switch (tagReader.GroupCode)
            {
               case 140:
                  alignment.X = (double)tagReader.Value;
                  break;

               case 141:
                  alignment.Y = (double)tagReader.Value;
                  break;

               case 142:
                  alignment.Z = (double)tagReader.Value;
                  break;

               default:
                  if (alignmentGrip.TryReadCommonGroup(this, builder))
                  {
                     continue;
                  }
                  break;
            }
            AdvanceToken();
         }
         alignmentGrip.Alignment = alignment;
      }

      /// <summary>
      /// XY grip: the marker check followed by the common group loop, with no fields of its own.
      /// </summary>
      private void ReadBlockXYGrip(EvalGraphExpressionBinder builder)
      {
         DxfBlockXYGrip xyGrip = (DxfBlockXYGrip)builder.AsObject;
         ReadGrip(builder);
         ExpectString(StringLookup.GetString(92456));
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (!xyGrip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Reads a grip expression. The evaluation graph expression part is read first, and true is
      /// passed for its second argument.
      /// </summary>
      private void ReadBlockGripExpression(EvalGraphExpressionBinder builder)
      {
         DxfBlockGripExpression exprGrip = (DxfBlockGripExpression)builder.AsObject;
         ReadEvalGraphExpression(builder, true);
         ExpectString(StringLookup.GetString(92440));
         // The action connection is read straight after the marker check and before AdvanceToken.
         // ReadConnectionPoint receives codes 91 and 300.
         exprGrip.ActionConnection = ReadConnectionPoint(91, 300);
         AdvanceToken();
         while (tagReader.GroupCode != 0 && tagReader.GroupCode != 100)
         {
            if (!exprGrip.TryReadCommonGroup(this, builder))
            {
               AdvanceToken();
            }
         }
      }

      /// <summary>
      /// Reads a proxy node. Only the evaluation graph expression part is read, and nothing here
      /// checks a subclass marker or loops over further tags.
      /// </summary>
      private void ReadDynamicBlockProxyNode(EvalGraphExpressionBinder builder)
      {
         // The result is discarded; the cast is kept so that an object of the wrong type throws
         // InvalidCastException before any tags are read.
         _ = (DxfDynamicBlockProxyNode)builder.AsObject;
         ReadEvalGraphExpression(builder, true);
      }

      #endregion

      #region Header variables

      [Serializable]
      private sealed partial class HeaderFieldSetters
      {
         /// <summary>
         /// One shared instance. The methods keep no state of their own and write only to the
         /// header, the reader or the model passed in.
         /// </summary>
         public static readonly HeaderFieldSetters Instance = new HeaderFieldSetters();

         /// <summary>
         /// Convert.ToInt32 accepts any convertible boxed number, unlike the direct unboxing casts
         /// in the other setters, and the result is then narrowed to short.
         /// </summary>
         internal void SetAcadMaintenanceVersion(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.AcadMaintenanceVersion = (short)Convert.ToInt32(value);
         }

         /// <summary>
         /// Parse, hand the version to the reader, then apply it to the header. The reader learns
         /// the version before the header applies it, so values read after this tag can depend on
         /// it.
         /// </summary>
         internal void SetAcadVersion(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.ParseAcadVersion((string)value, false);
            reader.SetVersion(header.AcadVersion);
            header.ApplyAcadVersion(header.AcadVersion);
         }

         internal void SetAngleBase(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The value is read as a double and scaled by DegreesToRadians before it is stored, so
            // the header holds a converted angle rather than the one in the file.
            header.AngleBase = (double)value * DegreesToRadians;
         }

         internal void SetAngularDirection(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The enum casts in these setters unbox a short first, so a value boxed as another
            // numeric type throws InvalidCastException instead of converting.
            header.AngularDirection = (AngularDirection)(short)value;
         }

         internal void SetArcLengthSymbolPosition(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.ArcLengthSymbolPosition = (ArcLengthSymbolPosition)(short)value;
         }

         internal void SetAttributeVisibility(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.AttributeVisibility = (AttributeVisibility)(short)value;
         }

         internal void SetAngularUnit(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.AngularUnit = (AngularUnit)(short)value;
         }

         internal void SetAngularUnitPrecision(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.AngularUnitPrecision = (short)value;
         }

         internal void SetAuthor(DxfHeader header, DxfReaderBase reader, object value)
         {
            // Summary values such as author and comments go to the model's SummaryInfo, not to the
            // header.
            reader.Model.SummaryInfo.Author = (string)value;
         }

         internal void SetCurrentEntityColor(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The file gives a colour index, and Color.CreateFromColorIndex turns it into a colour
            // object.
            header.CurrentEntityColor = Color.CreateFromColorIndex((short)value);
         }

         internal void SetCurrentEntityLinetypeScale(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.CurrentEntityLinetypeScale = (double)value;
         }

         internal void SetCurrentLayerName(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.CurrentEntityLineTypeName = (string)value;
         }

         internal void SetCurrentEntityLineWeight(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.CurrentEntityLineWeight = (short)value;
         }

         /// <summary>
         /// The handle is not resolved here. A context holding the header, the reader and the
         /// handle is built, and its AssignCurrentEntityPlotStyle is queued in PostProcessActions,
         /// so the lookup happens only when those actions are run.
         /// </summary>
         internal void AddOwnerReference(DxfHeader header, DxfReaderBase reader, object value)
         {
            ExtendedDataContext context = new ExtendedDataContext();
            context.Header = header;
            context.Resolver = reader;
            context.Handle = (ulong)value;
            context.Resolver.PostProcessActions.Add(new PostProcessAction(context.AssignCurrentEntityPlotStyle));
         }

         internal void SetCurrentEntityPlotStyleType(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.CurrentEntityPlotStyleType = (PlotStyleType)(short)value;
         }

         internal void SetChamferDistance1(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.ChamferDistance1 = (double)value;
         }

         internal void SetChamferDistance2(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.ChamferDistance2 = (double)value;
         }

         internal void SetChamferLength(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.ChamferLength = (double)value;
         }

         internal void SetChamferAngle(DxfHeader header, DxfReaderBase reader, object value)
         {
            // Stored as a converted angle, scaled by DegreesToRadians in the same way as
            // AngleBase.
            header.ChamferAngle = (double)value * DegreesToRadians;
         }

         internal void SetTextStyleName(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.CurrentLayerName = (string)value;
         }

         internal void SetCurrentMultilineJustification(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.CurrentMultilineJustification = (VerticalAlignment)(short)value;
         }

         internal void SetCurrentMultilineScale(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.CurrentMultilineScale = (double)value;
         }

         internal void SetCurrentMultilineStyleName(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.CurrentMultilineStyleName = (string)value;
         }

         internal void SetComments(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.Model.SummaryInfo.Comments = (string)value;
         }

         internal void AddSummaryProperty(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The new property gets a name and a null value. SetSummaryPropertyValue later fills
            // the value of the last property added, so a name must come before its value.
            reader.Model.SummaryInfo.Properties.Add(new SummaryInfo.Property((string)value, null));
         }

         internal void SetSummaryPropertyValue(DxfHeader header, DxfReaderBase reader, object value)
         {
            DxfFileReader fileReader = (DxfFileReader)reader;
            // The value is written only when the reader's FileName equals the looked-up string and
            // at least one property exists; otherwise it is dropped.
            if (fileReader.FileName == StringLookup.GetString(92918) && reader.Model.SummaryInfo.Properties.Count > 0)
            {
               SummaryInfo.Property property = reader.Model.SummaryInfo.Properties[reader.Model.SummaryInfo.Properties.Count - 1];
               // The cast to object makes this a reference comparison between the property's name
               // and the reader's Source, not a comparison of string content.
               if ((object)property.Name == fileReader.Source)
               {
                  property.Value = (string)value;
               }
            }
         }

         internal void SetShadowMode(DxfHeader header, DxfReaderBase reader, object value)
         {
            // Unboxed as a byte, not a short, so the tag value has to have been read as a byte.
            header.ShadowMode = (ShadowMode)(byte)value;
         }

         internal void SetAngularDimensionDecimalPlaces(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AngularDimensionDecimalPlaces = (short)value;
         }

         internal void SetAlternateUnitDimensioning(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The short flag goes through DxfReader.ShortToBool before it is stored as a Boolean
            // override.
            header.DimensionStyleOverrides.AlternateUnitDimensioning = DxfReader.ShortToBool((short)value);
         }

         internal void SetAlternateUnitDecimalPlaces(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateUnitDecimalPlaces = (short)value;
         }

         internal void SetAlternateUnitScaleFactor(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateUnitScaleFactor = (double)value;
         }

         internal void SetAlternateUnitRounding(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateUnitRounding = (double)value;
         }

         internal void SetAlternateUnitToleranceDecimalPlaces(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateUnitToleranceDecimalPlaces = (short)value;
         }

         internal void SetAlternateUnitToleranceZeroHandling(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The value is unboxed as a short, narrowed to byte, and then cast to ZeroHandling, so
            // only the low eight bits reach the enum.
            header.DimensionStyleOverrides.AlternateUnitToleranceZeroHandling = (ZeroHandling)(byte)(short)value;
         }

         internal void SetAlternateUnitFormat(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateUnitFormat = (AlternateUnitFormat)(short)value;
         }

         internal void SetAlternateUnitZeroHandling(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateUnitZeroHandling = (ZeroHandling)(byte)(short)value;
         }

         internal void SetAlternateDimensioningSuffix(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AlternateDimensioningSuffix = (string)value;
         }

         internal void SetAssociatedDimensions(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.AssociatedDimensions = DxfReader.ShortToBool((short)value);
         }

         internal void SetDimensionAssociativity(DxfHeader header, DxfReaderBase reader, object value)
         {
            // Unboxed directly as a byte, like ShadowMode, before the enum cast.
            header.DimensionAssociativity = (DimensionAssociativity)(byte)value;
         }

         internal void SetArrowSize(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.ArrowSize = (double)value;
         }

         internal void SetArrowsTextFit(DxfHeader header, DxfReaderBase reader, object value)
         {
            // This setter and SetArrowsTextFitOption write the same ArrowsTextFit override, so
            // when both values are present, the one set last wins.
            header.DimensionStyleOverrides.ArrowsTextFit = (ArrowsTextFitType)(byte)(short)value;
         }

         internal void SetDimensionAngularUnit(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AngularUnit = (AngularUnit)(short)value;
         }

         internal void SetDimensionAngularZeroHandling(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.AngularZeroHandling = (ZeroHandling)(byte)(short)value;
         }

         internal void SetDimensionStyleName(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.ArrowBlockName = (string)value;
         }

         internal void SetPlotStyleName(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.FirstArrowBlockName = (string)value;
         }

         internal void SetVisualStyleName(DxfHeader header, DxfReaderBase reader, object value)
         {
            reader.SecondArrowBlockName = (string)value;
         }

         internal void SetCenterMarkSize(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.CenterMarkSize = (double)value;
         }

         internal void SetDimensionLineColor(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The three dimension colours are built from colour indexes in the same way as the
            // current entity colour.
            header.DimensionStyleOverrides.DimensionLineColor = Color.CreateFromColorIndex((short)value);
         }

         internal void SetExtensionLineColor(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.ExtensionLineColor = Color.CreateFromColorIndex((short)value);
         }

         internal void SetTextColor(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.TextColor = Color.CreateFromColorIndex((short)value);
         }

         internal void SetDecimalPlaces(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.DecimalPlaces = (short)value;
         }

         internal void SetDimensionLineExtension(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.DimensionLineExtension = (double)value;
         }

         internal void SetDimensionLineIncrement(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.DimensionLineIncrement = (double)value;
         }

         internal void SetDecimalSeparator(DxfHeader header, DxfReaderBase reader, object value)
         {
            // The short is taken as a character code, so a stored value of 46 gives '.' and 44
            // gives ','.
            header.DimensionStyleOverrides.DecimalSeparator = (char)(short)value;
         }

         internal void SetExtensionLineExtension(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.ExtensionLineExtension = (double)value;
         }

         internal void SetExtensionLineOffset(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.ExtensionLineOffset = (double)value;
         }

         internal void SetArrowsTextFitOption(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.ArrowsTextFit = (ArrowsTextFitType)(byte)(short)value;
         }

         internal void SetFractionFormat(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.FractionFormat = (FractionFormat)(short)value;
         }

         internal void SetFixedExtensionLineLength(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.FixedExtensionLineLength = (double)value;
         }

         internal void SetIsExtensionLineLengthFixed(DxfHeader header, DxfReaderBase reader, object value)
         {
            // Read as a short flag and turned into a Boolean through ShortToBool, in the same way
            // as AlternateUnitDimensioning.
            header.DimensionStyleOverrides.IsExtensionLineLengthFixed = DxfReader.ShortToBool((short)value);
         }

         internal void SetDimensionLineGap(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.DimensionLineGap = (double)value;
         }

         internal void SetJoggedRadiusDimensionTransverseSegmentAngle(DxfHeader header, DxfReaderBase reader, object value)
         {
            header.DimensionStyleOverrides.JoggedRadiusDimensionTransverseSegmentAngle = (double)value;
         }

         internal void SetTextHorizontalAlignment(DxfHeader header, DxfReaderBase reader, object value)
         {
            // Narrowed from short to byte before the enum cast, so only the low eight bits are
            // kept, as in the zero handling setters.
            header.DimensionStyleOverrides.TextHorizontalAlignment = (DimensionTextHorizontalAlignment)(byte)(short)value;
         }
      }

      #endregion
   }
}
