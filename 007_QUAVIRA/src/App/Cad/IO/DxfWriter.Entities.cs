/*
 * Serializes drawing entities into DXF group-code and value pairs as part of the DxfWriter partial
 * class, using the shared `model` header flags and the target `version` to decide what each entity
 * may contain. Most entity writers follow one pattern: write the common entity header, then a
 * subclass marker, then fields in a fixed group-code order. Many entities are skipped and counted
 * as unsupported when a header flag says the target cannot hold them. Dimensions share one base
 * writer, long strings go through a word-aware splitter, and binary payloads go out in 64-byte
 * records. Inserts and 3D polylines are followed by child entities and a closing SeqEnd header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
   using Math = System.Math;
   partial class DxfWriter
   {
      #region Helper methods

      /// <summary>
      /// Writes the part shared by every dimension kind. The caller chooses the type code and the
      /// point written as code 10, then appends its own subclass marker and points, so this must
      /// run first. Angles are held in radians and written in degrees, e.g. a text rotation of
      /// Math.PI / 2 is written as 90. The `type` argument is a copy, so setting bit 0x80 here does
      /// not affect the caller: a radial type 4 with a text middle point becomes 132.
      /// </summary>
      private void WriteDimensionBase(DxfDimension dim, short type, Point3D defPoint)
      {
         WriteEntityCommon(dim);
         WriteSubclassMarker("AcDbDimension");
         if (dim.Block != null)
            WriteValue(2, ResolveVersionName(dim.Block.Name));
         WritePoint3D(10, defPoint);
         WritePoint3D(11, dim.TextMiddlePoint);
         // Only the insertion point is converted from the coordinate system defined by ZAxis into
         // world coordinates; the other points are written as stored.
         Matrix4D toWorldXform = DxfUtil.GetToWCSTransform(dim.ZAxis);
         WritePoint3D(12, toWorldXform.Transform(dim.InsertionPoint));
         if (dim.UseTextMiddlePoint)
            type |= 0x80;
         WriteValue(70, type);
         // These text-layout fields appear only when the header flag allows them, and within that
         // block the spacing factor and measurement are skipped at their default values of 1 and
         // 0.
         if (model.Header.CustomAutocad2010Variables)
         {
            WriteValue(71, (short)dim.AttachmentPoint);
            WriteValue(72, (short)dim.LineSpacingStyle);
            if (dim.LineSpacingFactor != 1)
               WriteValue(41, dim.LineSpacingFactor);
            if (dim.Measurement != 0)
               WriteValue(42, dim.Measurement);
         }
         if (dim.Text != null)
            WriteValue(1, dim.Text);
         // Unlike the two angles below, the text rotation is written whenever HasTextRotation is
         // set, even when it is zero.
         if (dim.HasTextRotation)
            WriteValue(53, dim.TextRotation * 180 / Math.PI);
         // Write only if there is a difference from zero.
         if (dim.HorizontalDirection != 0)
            WriteValue(51, dim.HorizontalDirection * 180 / Math.PI);
         if (dim.InsertionRotation != 0)
            WriteValue(54, dim.InsertionRotation * 180 / Math.PI);
         WriteExtrusionIfNotDefault(dim.ZAxis);
         // Only write dimension style reference if there are overrides for it.
         if (dim.DimensionStyleOverrides != null && dim.DimensionStyle != null)
            WriteValue(3, dim.DimensionStyle.Name);
      }

      /// <summary>
      /// Takes the dimension type as a parameter so the linear writer can reuse the aligned layout
      /// with its own type code.
      /// </summary>
      private void WriteAlignedDimension(DxfDimension.Aligned dim, DimensionType aligned)
      {
         WriteDimensionBase(dim, (short)aligned, dim.DimensionLineLocation);
         WriteSubclassMarker("AcDbAlignedDimension");
         WritePoint3D(13, dim.ExtensionLine1StartPoint);
         WritePoint3D(14, dim.ExtensionLine2StartPoint);
      }

      private void WriteLinearDimension(DxfDimension.Linear dim)
      {
         // The rotation follows the aligned extension points, and the AcDbRotatedDimension marker
         // is written last with no fields after it.
         WriteAlignedDimension(dim, DimensionType.Linear);
         WriteValue(50, dim.Rotation * 180 / Math.PI);
         WriteSubclassMarker("AcDbRotatedDimension");
      }

      private void WriteDiametricDimension(DxfDimension.Diametric dim)
      {
         // Type code 3. Code 10 carries the second arc intersection point and code 15 the first
         // one, followed by the leader length.
         WriteDimensionBase(dim, 3, dim.ArcLineIntersectionPoint2);
         WriteSubclassMarker("AcDbDiametricDimension");
         WritePoint3D(15, dim.ArcLineIntersectionPoint1);
         WriteValue(40, dim.LeaderLength);
      }

      private void WriteRadialDimension(DxfDimension.Radial dim)
      {
         // Type code 4, with the centre as code 10 and the arc intersection point as code 15.
         WriteDimensionBase(dim, 4, dim.Center);
         WriteSubclassMarker("AcDbRadialDimension");
         WritePoint3D(15, dim.ArcLineIntersectionPoint);
         WriteValue(40, dim.LeaderLength);
      }

      private void WriteAngular3PointDimension(DxfDimension.Angular3Point dim)
      {
         // Type code 5. The arc point goes in code 10 through the base writer, and the angle
         // vertex follows the two extension line points as code 15.
         WriteDimensionBase(dim, 5, dim.DimensionLineArcPoint);
         WriteSubclassMarker("AcDbAngularDimension");
         WritePoint3D(13, dim.ExtensionLine1StartPoint);
         WritePoint3D(14, dim.ExtensionLine2StartPoint);
         WritePoint3D(15, dim.AngleVertex);
      }

      private void WriteAngular4PointDimension(DxfDimension.Angular4Point dim)
      {
         // Type code 2. Code 10 carries the second extension line's end point, while the arc point
         // comes last as code 16.
         WriteDimensionBase(dim, 2, dim.ExtensionLine2EndPoint);
         WriteSubclassMarker("AcDbAngularDimension");
         WritePoint3D(13, dim.ExtensionLine1StartPoint);
         WritePoint3D(14, dim.ExtensionLine1EndPoint);
         WritePoint3D(15, dim.ExtensionLine2StartPoint);
         WritePoint3D(16, dim.DimensionLineArcPoint);
      }

      private void WriteOrdinateDimension(DxfDimension.Ordinate dim)
      {
         // Type 6 is OR-ed with 100 when ShowX is set, giving 102, and the base writer may add
         // 0x80 on top of that, giving 230.
         WriteDimensionBase(dim, (short)(6 | (dim.ShowX ? 100 : 0)), dim.UcsOrigin);
         WriteSubclassMarker("AcDbOrdinateDimension");
         WritePoint3D(13, dim.FeaturePosition);
         WritePoint3D(14, dim.LeaderEndPoint);
      }

      private void WriteArcDimension(DxfDimension.Arc dim)
      {
         // Type code 8. The partial and leader flags are written as 16-bit 0 or 1 values, and the
         // start and end angles are converted to degrees.
         WriteDimensionBase(dim, 8, dim.DimensionLineArcPoint);
         WriteSubclassMarker("AcDbArcDimension");
         WritePoint3D(13, dim.ExtensionLine1StartPoint);
         WritePoint3D(14, dim.ExtensionLine2StartPoint);
         WritePoint3D(15, dim.Center);
         WriteInt16(70, ToByte(dim.IsPartial));
         WriteValue(40, dim.StartAngle * 180 / Math.PI);
         WriteValue(41, dim.EndAngle * 180 / Math.PI);
         WriteInt16(71, ToByte(dim.HasLeader));
         WritePoint3D(16, dim.LeaderPoint1);
         WritePoint3D(17, dim.LeaderPoint2);
      }

      /// <summary>
      /// When the 2000-level header flag is off, nothing is written and the entity is only counted
      /// as unsupported. Leaders, rays, solids, regions, bodies, xlines, multilines and lightweight
      /// polylines use the same guard; OLE frames use the 2007 flag.
      /// </summary>
      private void WriteEllipse(DxfEllipse ellipse)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(ellipse.EntityType);
         else
         {
            WriteEntityCommon(ellipse);
            WriteSubclassMarker("AcDbEllipse");
            WritePoint3D(10, ellipse.Center);
            WriteVector3D(11, ellipse.MajorAxisEndPoint);
            WriteExtrusionIfNotDefault(ellipse.ZAxis);
            // The ratio and both parameters are written as stored, without the degree conversion
            // used for dimension angles.
            WriteValue(40, ellipse.MinorToMajorRatio);
            WriteValue(41, ellipse.StartParameter);
            WriteValue(42, ellipse.EndParameter);
         }
      }

      /// <summary>
      /// Writes the corners as codes 10, 11, 12 and so on, in list order.
      /// </summary>
      private void Write3DFace(Dxf3DFace threeDFace)
      {
         WriteEntityCommon(threeDFace);
         WriteSubclassMarker("AcDb3dFace");
         IList<Point3D> points = threeDFace.Points;
         for (int i = 0; i < points.Count; i++)
            WritePoint3D(10 + i, points[i]);
         // With three points, the face still ends up with a code 13 corner.
         if (points.Count == 3)
            // The 4th point is repeated from the first point.
            WritePoint3D(13, points[0]);
         WriteValue(70, (short)threeDFace.GetInvisibleEdgeFlags());
      }

      /// <summary>
      /// When the 2007-level flag is off, nothing is written and, unlike the guarded entities
      /// above, nothing is counted as unsupported.
      /// </summary>
      private void WriteImage(DxfImage image)
      {
         if (model.Header.CustomAutocad2007Variables)
         {
            WriteEntityCommon(image);
            WriteSubclassMarker(image.AcClass);
            WriteValue(90, image.ClassVersion);
            WritePoint3D(10, image.InsertionPoint);
            WriteVector3D(11, image.XAxis);
            WriteVector3D(12, image.YAxis);
            WriteSize2D(13, image.Size);
            WriteObjectReference(340, image.ImageDef);
            WriteValue(70, (short)image.ImageDisplayFlags);
            WriteBoolAsByte(280, image.ClippingEnabled);
            WriteValue(281, image.Brightness);
            WriteValue(282, image.Contrast);
            WriteValue(283, image.Fade);
            // Code 290 exists only for targets above Dxf21.
            if (model.Header.AcadVersion > DxfVersion.Dxf21)
               WriteValue(290, image.ClipMode != DxfImage.ClipModes.Outside);
            // The boundary type is 2 (polygon) for more than two vertices and 1 otherwise.
            WriteValue(71, (short)(image.BoundaryVertices.Count > 2 ? 2 : 1));
            // An open polygon is closed by appending its first vertex. For example, four square
            // corners whose last differs from the first give a count of 5 in code 91 and five code
            // 14 points. Two rectangle corners give a count of 2 and are written unchanged.
            bool closed = image.BoundaryVertices.Count > 2 &&
               image.BoundaryVertices[0] != image.BoundaryVertices[image.BoundaryVertices.Count - 1];
            WriteValue(91, image.BoundaryVertices.Count + (closed ? 1 : 0));
            foreach (Point2D vertex in image.BoundaryVertices)
               WritePoint2D(14, vertex);
            if (closed)
               WritePoint2D(14, image.BoundaryVertices[0]);
         }
      }

      private void WriteWipeout(DxfWipeout wipeout)
      {
         if (model.Header.CustomAutocad2010Variables)
         {
            WriteEntityCommon(wipeout);
            WriteSubclassMarker(wipeout.AcClass);
            WriteValue(90, wipeout.ClassVersion);
            WritePoint3D(10, wipeout.InsertionPoint);
            WriteVector3D(11, wipeout.XAxis);
            WriteVector3D(12, wipeout.YAxis);
            WriteSize2D(13, wipeout.Size);
            WriteObjectReference(340, wipeout.ImageDef);
            WriteValue(70, (short)wipeout.ImageDisplayFlags);
            WriteBoolAsByte(280, wipeout.ClippingEnabled);
            WriteValue(281, wipeout.Brightness);
            WriteValue(282, wipeout.Contrast);
            WriteValue(283, wipeout.Fade);
            if (model.Header.AcadVersion > DxfVersion.Dxf21)
               WriteValue(290, wipeout.ClipMode != DxfImage.ClipModes.Outside);
            WriteValue(71, (short)(wipeout.BoundaryVertices.Count > 2 ? 2 : 1));
            // The count starts from the stored vertices and grows by one only when the closing
            // vertex is appended, so code 91 always matches the number of code 14 points written.
            int count = wipeout.BoundaryVertices.Count;
            bool closed = false;
            // As for the image boundary above, only a polygon (type 2) gets its first vertex
            // appended; the two corners of a rectangle (type 1) are written as they are.
            if (count > 2 && wipeout.BoundaryVertices[0] != wipeout.BoundaryVertices[wipeout.BoundaryVertices.Count - 1])
            {
               closed = true;
               count++;
            }
            WriteValue(91, count);
            foreach (Point2D vertex in wipeout.BoundaryVertices)
               WritePoint2D(14, vertex);
            if (closed)
               WritePoint2D(14, wipeout.BoundaryVertices[0]);
         }
      }

      /// <summary>
      /// Writes an INSERT, or a MINSERT when rows or columns exceed 1. When attributes exist, code
      /// 66 announces them, and after the insert's own fields they are written as separate entities
      /// closed by the SeqEnd header. That trailing sequence must come after WriteCustomData.
      /// </summary>
      private void WriteInsert(DxfInsert insert)
      {
         WriteEntityCommon(insert);
         // The subclass marker is written only when the 2000-level flag is set; the group values
         // after it are written either way.
         if (model.Header.CustomAutocad2000Variables)
         {
            if (insert.RowCount > 1 || insert.ColumnCount > 1)
               // Write a MINSERT entity.
               WriteSubclassMarker("AcDbMInsertBlock");
            else
               // Write an ordinary INSERT entity.
               WriteSubclassMarker("AcDbBlockReference");
         }
         if (insert.Attributes.Count > 0)
            // Tell that we'll add attribute entities following the insert.
            WriteValue(66, (short)1);
         // A missing block still yields a code 2 value, written as an empty name.
         if (insert.Block != null)
            WriteValue(2, ResolveVersionName(insert.Block.Name));
         else
            WriteValue(2, String.Empty);
         WritePoint3D(10, insert.InsertionPoint);
         // When any scale component differs from 1, all three are written, e.g. (2, 1, 1) writes
         // 2, 1 and 1 as codes 41 to 43.
         if (insert.ScaleFactor != new Vector3D(1, 1, 1))
         {
            WriteValue(41, insert.ScaleFactor.X);
            WriteValue(42, insert.ScaleFactor.Y);
            WriteValue(43, insert.ScaleFactor.Z);
         }
         // Only write non-zero rotation values.
         if (insert.Rotation != 0)
            WriteValue(50, insert.Rotation * 180 / Math.PI);
         // Only write non-default column count values.
         if (insert.ColumnCount != 1)
            WriteValue(70, (short)insert.ColumnCount);
         // Only write non-default row count values.
         if (insert.RowCount != 1)
            WriteValue(71, (short)insert.RowCount);
         // Only write non-zero column spacing values.
         if (insert.ColumnSpacing != 0)
            WriteValue(44, insert.ColumnSpacing);
         // Only write non-zero row spacing values.
         if (insert.RowSpacing != 0)
            WriteValue(45, insert.RowSpacing);
         WriteExtrusionIfNotDefault(insert.ZAxis);
         insert.WriteCustomData(this);
         if (insert.Attributes.Count > 0)
         {
            // Write attributes and the end of the insert.
            foreach (DxfAttribute attr in insert.Attributes)
               WriteAttribute(attr);
            WriteEntityHeader(insert.SeqEnd);
         }
      }

      /// <summary>
      /// The dimension style name is written only when there are overrides and a style is present.
      /// The two booleans are written as 0 or 1 shorts.
      /// </summary>
      private void WriteLeader(DxfLeader leader)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(leader.EntityType);
         else
         {
            WriteEntityCommon(leader);
            WriteSubclassMarker("AcDbLeader");
            if (leader.DimensionStyleOverrides != null && leader.DimensionStyle != null)
               WriteValue(3, leader.DimensionStyle.Name);
            WriteValue(71, (short)(leader.ArrowHeadEnabled ? 1 : 0));
            WriteValue(72, (short)leader.PathType);
            WriteValue(73, (short)leader.CreationType);
            WriteValue(74, (short)leader.HookLineDirection);
            WriteValue(75, (short)(leader.HasHookLine ? 1 : 0));
            WriteValue(40, leader.TextAnnotationHeight);
            WriteValue(41, leader.TextAnnotationWidth);
            // The hook line is the last segment of the stored vertices, so the announced count
            // is the number of vertices written below.
            int numVertices = leader.Vertices.Count;
            // Code 76 announces the vertex count, and each vertex then follows as code 10, cast to
            // a vector.
            WriteValue(76, (short)numVertices);
            foreach (Point3D vertex in leader.Vertices)
               WriteVector3D(10, (Vector3D)vertex);
            WriteColor(77, leader.ByBlockColor);
            if (leader.AssociatedAnnotation != null)
               WriteObjectReference(340, leader.AssociatedAnnotation);
            WriteExtrusionIfNotDefault(leader.ZAxis);
            WriteVector3D(211, leader.HorizontalDirection);
            WriteVector3D(212, leader.LastVertexOffsetFromBlock);
            // The offset from the annotation, code 213, exists only at the 2007 level.
            if (model.Header.CustomAutocad2007Variables)
               WriteVector3D(213, leader.LastVertexOffsetFromAnnotation);
         }
      }

      /// <summary>
      /// Thickness is written only when non-zero, and extrusion only when it is not the default.
      /// </summary>
      private void WriteLine(DxfLine line)
      {
         WriteEntityCommon(line);
         WriteSubclassMarker("AcDbLine");
         WritePoint3D(10, line.Start);
         WritePoint3D(11, line.End);
         if (line.Thickness != 0)
            WriteValue(39, line.Thickness);
         WriteExtrusionIfNotDefault(line.ZAxis);
      }

      private void WriteRay(DxfRay ray)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(ray.EntityType);
         else
         {
            WriteEntityCommon(ray);
            WriteSubclassMarker("AcDbRay");
            WritePoint3D(10, ray.StartPoint);
            WriteVector3D(11, ray.Direction);
         }
      }

      /// <summary>
      /// Writes the modeler geometry block first. The AcDb3dSolid subclass and its history id
      /// follow only for targets above Dxf18.
      /// </summary>
      private void Write3DSolid(Dxf3DSolid solid)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(solid.EntityType);
         else
         {
            WriteEntityCommon(solid);
            WriteModelerGeometry(solid);
            if (version > DxfVersion.Dxf18)
            {
               WriteSubclassMarker("AcDb3dSolid");
               WriteValue(350, solid.HistoryId);
            }
         }
      }


      /// <summary>
      /// The `model` parameter hides the writer's field of the same name, so inside this method
      /// `model` is the geometry, while `version` is still the writer's target. Above Dxf24 only a
      /// has-GUID flag and the GUID in braced "B" form are written; otherwise the ACIS format
      /// version and the text lines are written.
      /// </summary>
      internal void WriteModelerGeometry(DxfModelerGeometry model)
      {
         WriteSubclassMarker("AcDbModelerGeometry");
         // Write the 'custom' part of this entity.
         if (version > DxfVersion.Dxf24)
         {
            WriteValue(290, model.Guid != Guid.Empty);
            WriteValue(2, model.Guid.ToString("B"));
         }
         else
         {
            WriteValue(70, model.AcisFormatIntegrationVersion);
            // IsSab selects which of the two line lists is written, and each line is written
            // through WriteSatLine.
            if (model.IsSab)
            {
               foreach (string line in model.EncryptedSatStreamFromSabTextLines)
                  WriteSatLine(line);
            }
            else
            {
               foreach (string line in model.EncryptedSatTextLines)
                  WriteSatLine(line);
            }
         }
      }

      private void WriteRegion(DxfRegion region)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(region.EntityType);
         else
         {
            WriteEntityCommon(region);
            WriteModelerGeometry(region);
         }
      }

      /// <summary>
      /// Repeats the older branch of WriteModelerGeometry under an AcDbBody marker, with no target
      /// version check.
      /// </summary>
      private void WriteBody(DxfBody body)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(body.EntityType);
         else
         {
            WriteEntityCommon(body);
            WriteSubclassMarker("AcDbBody");
            WriteValue(70, body.AcisFormatIntegrationVersion);
            if (body.IsSab)
            {
               foreach (string line in body.EncryptedSatStreamFromSabTextLines)
                  WriteSatLine(line);
            }
            else
            {
               foreach (string line in body.EncryptedSatTextLines)
                  WriteSatLine(line);
            }
         }
      }

      /// <summary>
      /// Each line is split into chunks of at most 250 characters, with code 3 for the leading
      /// chunks and code 1 for the last.
      /// </summary>
      internal void WriteSatLine(string data)
      {
         WriteGroupText(1, 3, data);
      }

      internal void WriteGroupText(int startCode, int code, string text)
      {
         WriteGroupTextWithLimit(startCode, code, 250, text);
      }

      /// <summary>
      /// Passes expandLastLine through, which turns off backing up to a space, so chunks may cut a
      /// word at the limit.
      /// </summary>
      internal void WriteUnsplitGroupText(int startCode, int code, string text, bool expandLastLine)
      {
         WriteWrappedText(startCode, code, 250, text, expandLastLine);
      }

      internal void WriteGroupTextWithLimit(int startCode, int code, int max, string text)
      {
         WriteWrappedText(startCode, code, max, text, false);
      }

      /// <summary>
      /// Writes text as code `code` chunks followed by a final `startCode` remainder, so a reader
      /// can append the chunks in order. Null or empty text gives one empty startCode value.
      /// </summary>
      internal void WriteWrappedText(int startCode, int code, int max, string text, bool expandLastLine)
      {
         if (String.IsNullOrEmpty(text))
            WriteValue(startCode, String.Empty);
         else
         {
            int startPos = 0, length = text.Length;
            // Example with max 10 and "hello world again" (17 characters): the first 10 characters
            // end inside "world", so the chunk backs up to "hello ". Then "world agai" backs up to
            // "world ", and "again" is written as the startCode remainder.
            while (length - startPos > max)
            {
               // We need to split the data into multiple lines.
               int numChars = max;
               string segment = text.Substring(startPos, numChars);
               // Avoid element text being cropped in between spaces.
               while (startPos + numChars < length && text[startPos + numChars] == ' ')
               {
                  ++numChars;
                  segment = text.Substring(startPos, numChars);
               }
               // Backing up happens only when the cut falls between two non-space characters. The
               // search stops at index 1, so a chunk with no space after its first character keeps
               // the full max length and the word is split.
               if (!expandLastLine && (startPos + numChars < length) && (text[startPos + numChars] != ' ') &&
                  (text[startPos + numChars - 1] != ' '))
               {
                  // We are cropping a word, so crop after the last space instead.
                  for (int i = (numChars - 1); i > 0; i--)
                  {
                     if (text[startPos + i] == ' ')
                     {
                        numChars = i + 1;
                        segment = text.Substring(startPos, numChars);
                        break;
                     }
                  }
               }
               WriteValue(code, segment);
               startPos += numChars;
            }
            WriteValue(startCode, text.Substring(startPos));
         }
      }

      /// <summary>
      /// Copies `length` bytes from the stream's current position as binaryCode records of 64
      /// bytes, plus one shorter record for the rest. For example, 150 bytes give two 64-byte
      /// records and one 22-byte record. The stream position is restored afterwards, so the caller
      /// sees it unchanged.
      /// </summary>
      internal void WriteBinaryStream(int binaryCode, Stream stream, int length)
      {
         int numCodes = length / 64;
         long oldPosition = stream.Position;
         for (int i = 0; i < numCodes; i++)
         {
            byte[] bytes = new byte[64];
            stream.Read(bytes, 0, 64);
            WriteValue(binaryCode, bytes);
         }
         int numBytes = length % 64;
         if (numBytes != 0)
         {
            byte[] bytes = new byte[numBytes];
            stream.Read(bytes, 0, numBytes);
            WriteValue(binaryCode, bytes);
         }
         stream.Position = oldPosition;
      }

      private void WriteXLine(DxfXLine xLine)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(xLine.EntityType);
         else
         {
            WriteEntityCommon(xLine);
            WriteSubclassMarker("AcDbXline");
            WritePoint3D(10, xLine.StartPoint);
            WriteVector3D(11, xLine.Direction);
         }
      }

      private void WriteOle(DxfOle ole)
      {
         if (!model.Header.CustomAutocad2007Variables)
            CountUnsupportedObject(ole.EntityType);
         else
         {
            WriteEntityCommon(ole);
            WriteSubclassMarker("AcDbOle2Frame");
            WriteValue(70, ole.OleDataVersion);
            WriteValue(3, ole.UserType);
            WritePoint3D(10, ole.UpperLeft);
            WritePoint3D(11, ole.LowerRight);
            WriteValue(71, (short)ole.OleObjectType);
            // Code 72 is 0 only when the owner reference has the same handle as the paper space
            // layout; with no owner, or any other owner, it is 1.
            bool hasBlockOwner = false;
            if (ole.OwnerObjectSoftReference != null)
               hasBlockOwner = ole.OwnerObjectSoftReference.Handle == ole.Model.PaperSpaceLayout.Handle;
            WriteValue(72, (short)(hasBlockOwner ? 0 : 1));
            // Code 73 exists only for targets above Dxf14.
            if (model.Header.AcadVersion > DxfVersion.Dxf14)
               WriteValue(73, (short)ole.Quality);
            // The binary payload is built by serializing the OLE fields with the DWG entity writer
            // into memory, using the drawing's code page. Its length goes in code 90.
            MemoryStream stream = new MemoryStream();
            Encoding encoding = QUAVIRA.Text.Encodings.GetEncoding((int)model.Header.DrawingCodePage);
            DwgEntityWriter.WriteOleFields(DwgWriterBase.CreateContainerWriter(model.Header.AcadVersion, stream, encoding), ole);
            WriteValue(90, (int)stream.Length);
            // The position is reset to the start because writing left it at the end, and
            // WriteBinaryStream reads from the current position.
            stream.Position = 0;
            WriteBinaryStream(310, stream, (int)stream.Length);
            WriteValue(1, global::StringLookup.GetString(103521));
         }
      }

      /// <summary>
      /// Codes 72 and 73 announce the segment count and the element count of the style. Each
      /// segment then carries exactly one parameter record per style element.
      /// </summary>
      private void WriteMLine(DxfMLine mLine)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(mLine.EntityType);
         else
         {
            WriteEntityCommon(mLine);
            WriteSubclassMarker("AcDbMline");
            WriteValue(2, mLine.Style.Name);
            WriteObjectReference(340, mLine.Style);
            WriteValue(40, mLine.ScaleFactor);
            WriteValue(70, (short)mLine.Alignment);
            WriteValue(71, (short)mLine.Flags);
            WriteValue(72, (short)mLine.Segments.Count);
            WriteValue(73, (short)mLine.Style.Elements.Count);
            WritePoint3D(10, mLine.StartPoint);
            WriteExtrusionIfNotDefault(mLine.ZAxis);
            foreach (DxfMLine.Segment segment in mLine.Segments)
            {
               WritePoint3D(11, segment.Position);
               WriteVector3D(12, segment.Direction);
               WriteVector3D(13, segment.MiterDirection);
               for (int i = 0; i < mLine.Style.Elements.Count; ++i)
               {
                  // A segment with fewer elements than the style gets zero-count records for the
                  // missing ones, so a reader's element count stays aligned. Elements beyond the
                  // style's count are not written.
                  if (i >= segment.Elements.Count)
                  {
                     WriteValue(74, (short)0);
                     WriteValue(75, (short)0);
                  }
                  else
                  {
                     DxfMLine.Segment.Element element = segment.Elements[i];
                     WriteValue(74, (short)element.Parameters.Count);
                     foreach (double parameter in element.Parameters)
                        WriteValue(41, parameter);
                     WriteValue(75, (short)element.AreaFillParameters.Count);
                     foreach (double areaFillParameter in element.AreaFillParameters)
                        WriteValue(42, areaFillParameter);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns before writing anything when the target cannot hold a table, and nothing is
      /// counted. Otherwise it writes a block-reference part, then the table part: counts, optional
      /// settings only when they have a value, all row heights, all column widths, and finally the
      /// cells in row order.
      /// </summary>
      private void WriteTable(DxfTable table)
      {
         TableEntity tableEntityData = table.TableData;
         if (!DxfTable.CanWriteToTarget(model))
            return;

         WriteEntityCommon(table);
         WriteSubclassMarker("AcDbBlockReference");
         if (table.Block != null)
            WriteValue(2, ResolveVersionName(table.Block.Name));
         WritePoint3D(10, table.InsertionPoint);
         WriteSubclassMarker("AcDbTable");
         WriteObjectReference(342, table.TableStyle);
         if (table.Block != null)
            // The content block is referenced ownership.
            WriteObjectReference(343, table.Block);
         WriteVector3D(11, tableEntityData.HorizontalDirection);
         WriteValue(90, tableEntityData.Flags);
         WriteValue(91, tableEntityData.RowCount);
         WriteValue(92, tableEntityData.ColumnCount);
         // Codes 93 to 96 are always written as zero.
         WriteValue(93, 0);
         WriteValue(94, 0);
         WriteValue(95, 0);
         WriteValue(96, 0);
         if (tableEntityData.FlowDirection.HasValue)
            WriteValue(70, (short)tableEntityData.FlowDirection.Value);
         if (tableEntityData.HorizontalMargin.HasValue)
            WriteValue(40, tableEntityData.HorizontalMargin.Value);
         if (tableEntityData.VerticalMargin.HasValue)
            WriteValue(41, tableEntityData.VerticalMargin.Value);
         if (tableEntityData.SuppressTitle.HasValue)
            WriteBoolAsByte(280, tableEntityData.SuppressTitle.Value);
         if (tableEntityData.SuppressHeaderRow.HasValue)
            WriteBoolAsByte(281, tableEntityData.SuppressHeaderRow.Value);
         foreach (TableRow rowData in tableEntityData.Rows)
            WriteValue(141, rowData.Height);
         foreach (TableColumn columnData in tableEntityData.Columns)
            WriteValue(142, columnData.Width);

         // The column index restarts at 0 for each row, so each cell is addressed by its position
         // within its own row.
         int rowIndex = 0;

         foreach (TableRow rowData in tableEntityData.Rows)
         {
            int colIndex = 0;
            foreach (TableCellProperties cellStyleData in rowData.Cells)
            {
               WriteTableCell(tableEntityData, rowIndex, colIndex, cellStyleData);
               ++colIndex;
            }
            ++rowIndex;
         }
      }

      /// <summary>
      /// Writes one cell. The fixed fields come first, then only the optional style properties that
      /// have a value. Targets above Dxf18 also get a value block.
      /// </summary>
      private void WriteTableCell(TableEntity tableEntityData, int rowIndex, int colIndex, TableCellProperties cellStyleData)
      {
         // Cell type
         WriteValue(171, (short)cellStyleData.Source);

         WriteValue(172, (short)0);

         // This flag is true only for a cell with a span of 1 in both directions whose position
         // IsInMergedRange reports. It is written as 173 and is also passed to
         // HasUnresolvedContent below.
         bool meritMerge = cellStyleData.ColumnSpan == 1 && cellStyleData.RowSpan == 1 && tableEntityData.IsInMergedRange(rowIndex, colIndex);
         WriteBoolAsInt16(173, meritMerge);
         WriteBoolAsInt16(174, cellStyleData.IsEnabled);

         WriteValue(175, (short)cellStyleData.ColumnSpan);
         WriteValue(176, (short)cellStyleData.RowSpan);

         // ComputeCellFlags marks which optional properties are present. Above Dxf18 the full 32
         // bits go out as code 91; older targets keep only the low 16 bits in code 177, so bottom
         // and left visibility (0x10000 and 0x20000) are dropped. For example, 0x00010001 is
         // written as 1.
         uint bitFlags = ComputeCellFlags(cellStyleData);
         if (version > DxfVersion.Dxf18)
            // There are more than 2 bytes to store the flags.
            WriteValue(91, (int)bitFlags);
         else
            WriteValue(177, (short)(bitFlags & 0xFFFF));

         WriteInt16(178, 0);

         WriteValue(145, cellStyleData.Margin);

         // Cell value
         DxfValue value = cellStyleData.Value;
         DxfTableCellStyle style = tableEntityData.GetCellStyle(rowIndex, colIndex);
         // The formatted string uses the value format of the cell style returned by GetCellStyle,
         // and it is computed even when a branch below does not write it.
         string valueString = value.GetValueString(style.ValueFormat);
         if (cellStyleData.Source == CellKind.Text)
         {
            if (cellStyleData.ContentReference != null)
               WriteObjectReference(344, cellStyleData.ContentReference);
            // Text content is written as 1/2 chunks only up to Dxf18; newer targets carry it in
            // the value block instead.
            if (version <= DxfVersion.Dxf18)
               WriteGroupText(1, 2, valueString);
         }
         else if (cellStyleData.Source == CellKind.Block)
         {
            if (cellStyleData.ContentReference != null)
            {
               WriteObjectReference(340, cellStyleData.ContentReference);
               WriteValue(144, cellStyleData.Scale);
            }
            // Code 179 is the attribute count, or 0 when HasAttributes is false. Each attribute is
            // then written as a definition reference and its value.
            if (cellStyleData.HasAttributes)
               WriteValue(179, (short)cellStyleData.Attributes.Count);
            else
               WriteValue(179, (short)0);
            foreach (DxfTableAttribute tableAttr in cellStyleData.Attributes)
            {
               WriteObjectReference(331, tableAttr.AttributeDefinition);
               WriteValue(300, tableAttr.Value);
            }
         }
         if (cellStyleData.TextStyle != null)
            WriteValue(7, cellStyleData.TextStyle.Name);

         if (cellStyleData.TextHeight.HasValue)
            WriteValue(140, cellStyleData.TextHeight.Value);

         if (cellStyleData.Alignment.HasValue)
            WriteValue(170, (short)cellStyleData.Alignment.Value);

         if (cellStyleData.ContentColor.HasValue)
            WriteColor(64, cellStyleData.ContentColor.Value);

         if (cellStyleData.BackgroundColor.HasValue)
            WriteColor(63, cellStyleData.BackgroundColor.Value);

         if (cellStyleData.TopBorder.Color.HasValue)
            WriteColor(69, cellStyleData.TopBorder.Color.Value);

         if (cellStyleData.RightBorder.Color.HasValue)
            WriteColor(65, cellStyleData.RightBorder.Color.Value);

         if (cellStyleData.BottomBorder.Color.HasValue)
            WriteColor(66, cellStyleData.BottomBorder.Color.Value);

         if (cellStyleData.LeftBorder.Color.HasValue)
            WriteColor(68, cellStyleData.LeftBorder.Color.Value);

         if (cellStyleData.TopBorder.LineWeight.HasValue)
            WriteValue(279, cellStyleData.TopBorder.LineWeight.Value);
         if (cellStyleData.RightBorder.LineWeight.HasValue)
            WriteValue(275, cellStyleData.RightBorder.LineWeight.Value);
         if (cellStyleData.BottomBorder.LineWeight.HasValue)
            WriteValue(276, cellStyleData.BottomBorder.LineWeight.Value);
         if (cellStyleData.LeftBorder.LineWeight.HasValue)
            WriteValue(278, cellStyleData.LeftBorder.LineWeight.Value);

         // Code 283 is written as the negation of HasBackgroundFill.
         if (cellStyleData.HasBackgroundFill.HasValue)
            WriteBoolAsByte(283, !cellStyleData.HasBackgroundFill.Value);
         if (cellStyleData.TopBorder.Visible.HasValue)
            WriteBoolAsByte(289, cellStyleData.TopBorder.Visible.Value);
         if (cellStyleData.RightBorder.Visible.HasValue)
            WriteBoolAsByte(285, cellStyleData.RightBorder.Visible.Value);
         if (cellStyleData.BottomBorder.Visible.HasValue)
            WriteBoolAsByte(286, cellStyleData.BottomBorder.Visible.Value);
         if (cellStyleData.LeftBorder.Visible.HasValue)
            WriteBoolAsByte(288, cellStyleData.LeftBorder.Visible.Value);

         if (version > DxfVersion.Dxf18)
         {
            WriteValue(92, 0);
            WriteValue(301, global::StringLookup.GetString(103478));
            // Whether the cell has unresolved content decides both the override count in code 93
            // and whether the data type and raw value are written.
            bool isNonDefaultCellFormat = cellStyleData.HasUnresolvedContent(meritMerge);
            int numObjPropertyOverrides = cellStyleData.GetMissingFlags(isNonDefaultCellFormat);
            WriteValue(93, numObjPropertyOverrides);
            if (isNonDefaultCellFormat)
            {
               WriteValue(90, (int)value.Format.DataType);
               switch (value.Format.DataType)
               {
                  case ValueDataType.Double:
                     WriteValue(140, Convert.ToDouble(value.Value));
                     break;
                  case ValueDataType.Int:
                     WriteValue(91, Convert.ToInt32(value.Value));
                     break;
                  case ValueDataType.Date:
                     {
                        // Code 92 announces the payload size: 16 bytes of system time, else 8
                        // bytes of seconds.
                        WriteValue(92, model.Header.UsesSystemTimeDates ? 16 : 8);
                        DateTime date = (DateTime)value.Value;
                        if (model.Header.UsesSystemTimeDates)
                        {
                           // Eight little-endian 16-bit fields in this order: year, month, day of
                           // week, day, hour, minute, second, millisecond.
                           byte[] systemTime = new byte[16];
                           DxfValue.WriteInt16LittleEndian(systemTime, 0, date.Year);
                           DxfValue.WriteInt16LittleEndian(systemTime, 2, date.Month);
                           DxfValue.WriteInt16LittleEndian(systemTime, 4, (int)date.DayOfWeek);
                           DxfValue.WriteInt16LittleEndian(systemTime, 6, date.Day);
                           DxfValue.WriteInt16LittleEndian(systemTime, 8, date.Hour);
                           DxfValue.WriteInt16LittleEndian(systemTime, 10, date.Minute);
                           DxfValue.WriteInt16LittleEndian(systemTime, 12, date.Second);
                           DxfValue.WriteInt16LittleEndian(systemTime, 14, date.Millisecond);
                           WriteValue(310, systemTime);
                        }
                        else
                        {
                           // The date is converted to UTC and counted in seconds since the Unix
                           // epoch. Convert.ToUInt64 rounds fractional seconds, and a date before
                           // the epoch makes it throw OverflowException. The count is then stored
                           // big-endian: 100 seconds gives seven zero bytes followed by 0x64.
                           ulong seconds = Convert.ToUInt64((date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                           byte[] bytes = new byte[8];
                           for (int i = 7; i >= 0; i--)
                           {
                              bytes[i] = (byte)(seconds & 0xFF);
                              seconds >>= 8;
                           }
                           WriteValue(310, bytes);
                        }
                     }
                     break;
                  case ValueDataType.General:
                  case ValueDataType.String:
                     // String values are split at the 250 limit without backing up to spaces,
                     // chunks as code 2 and the end as code 1.
                     WriteUnsplitGroupText(1, 2, (string)value.Value, true);
                     break;
                  case ValueDataType.Point3D:
                     WritePoint3D(11, (Point3D)value.Value);
                     break;
               }
            }
            else
            {
               // No cell format properties are encoded in the file.
               WriteValue(90, 0);
            }

            WriteValue(94, value != null ? (int)value.Format.UnitType : 0);

            WriteValue(300, value != null ? value.Format.FormatString : String.Empty);

            // The formatted string is repeated as 303/302 chunks only when the raw value was
            // written above.
            if (isNonDefaultCellFormat)
               WriteUnsplitGroupText(302, 303, valueString, true);
            WriteValue(304, global::StringLookup.GetString(103483));
         }
      }

      /// <summary>
      /// Sets one bit per optional property that has a value: 0x1 alignment, 0x2 fill, 0x4
      /// background, 0x8 content colour, 0x10 text style and 0x20 text height. Border colours use
      /// 0x40 to 0x200, line weights 0x400 to 0x2000 and visibility 0x4000 to 0x20000, each in top,
      /// right, bottom, left order. For example, alignment plus a top border colour gives 0x41.
      /// </summary>
      private static uint ComputeCellFlags(TableCellProperties cellStyleData)
      {
         uint flags = 0;
         if (cellStyleData.Alignment.HasValue) flags |= 0x00000001;
         if (cellStyleData.HasBackgroundFill.HasValue) flags |= 0x00000002;
         if (cellStyleData.BackgroundColor.HasValue) flags |= 0x00000004;
         if (cellStyleData.ContentColor.HasValue) flags |= 0x00000008;
         if (cellStyleData.TextStyle != null) flags |= 0x00000010;
         if (cellStyleData.TextHeight.HasValue) flags |= 0x00000020;
         if (cellStyleData.TopBorder.Color.HasValue) flags |= 0x00000040;
         if (cellStyleData.TopBorder.LineWeight.HasValue) flags |= 0x00000400;
         if (cellStyleData.TopBorder.Visible.HasValue) flags |= 0x00004000;
         if (cellStyleData.RightBorder.Color.HasValue) flags |= 0x00000080;
         if (cellStyleData.RightBorder.LineWeight.HasValue) flags |= 0x00000800;
         if (cellStyleData.RightBorder.Visible.HasValue) flags |= 0x00008000;
         if (cellStyleData.BottomBorder.Color.HasValue) flags |= 0x00000100;
         if (cellStyleData.BottomBorder.LineWeight.HasValue) flags |= 0x00001000;
         if (cellStyleData.BottomBorder.Visible.HasValue) flags |= 0x00010000;
         if (cellStyleData.LeftBorder.Color.HasValue) flags |= 0x00000200;
         if (cellStyleData.LeftBorder.LineWeight.HasValue) flags |= 0x00002000;
         if (cellStyleData.LeftBorder.Visible.HasValue) flags |= 0x00020000;
         return flags;
      }

      private void WritePoint(DxfPoint point)
      {
         WriteEntityCommon(point);
         WriteSubclassMarker("AcDbPoint");
         WritePoint3D(10, point.Position);
         if (point.Thickness != 0)
            WriteValue(39, point.Thickness);
         WriteExtrusionIfNotDefault(point.ZAxis);
         // The X-axis angle, in degrees, is written only for Dxf12 and later.
         if (version >= DxfVersion.Dxf12)
            WriteValue(50, point.XAxisAngle * 180 / Math.PI);
      }

      /// <summary>
      /// Code 90 announces the vertex count before the vertices. Thickness, constant width and
      /// elevation are written only when non-zero, and the extrusion follows the vertices.
      /// </summary>
      private void WriteLwPolyline(DxfLwPolyline polyline)
      {
         if (!model.Header.CustomAutocad2000Variables)
            CountUnsupportedObject(polyline.EntityType);
         else
         {
            WriteEntityCommon(polyline);
            WriteSubclassMarker("AcDbPolyline");
            if (polyline.Thickness != 0)
               WriteValue(39, polyline.Thickness);
            if (polyline.ConstantWidth != 0)
               WriteValue(43, polyline.ConstantWidth);
            WriteValue(90, polyline.Vertices.Count);
            WriteValue(70, (short)polyline.Type);
            if (polyline.Elevation != 0)
               WriteValue(38, polyline.Elevation);
            // Verify whether we actually have any width values. Could avoid wasting bytes for each
            // vertex otherwise.
            bool hasWidth = false;
            foreach (DxfLwPolyline.Vertex vertex in polyline.Vertices)
            {
               if (vertex.StartWidth != 0 || vertex.EndWidth != 0)
                  hasWidth = true;
            }
            foreach (DxfLwPolyline.Vertex vertex in polyline.Vertices)
               WriteLwPolylineVertex(vertex, hasWidth);
            WriteExtrusionIfNotDefault(polyline.ZAxis);
         }
      }

      private void WriteLwPolylineVertex(DxfLwPolyline.Vertex vertex, bool hasWidth)
      {
         WritePoint2D(10, vertex.Position);
         if (hasWidth)
         {
            WriteValue(40, vertex.StartWidth);
            WriteValue(41, vertex.EndWidth);
         }
         if (vertex.Bulge != 0)
            WriteValue(42, vertex.Bulge);
         // Vertex ids are written only for targets above Dxf21, and only when non-zero.
         if (version > DxfVersion.Dxf21 && vertex.Id != 0)
            WriteValue(91, vertex.Id);
      }

      /// <summary>
      /// Code 66 is always 1 because vertex entities always follow, closed by the SeqEnd header.
      /// Bit 8 is always OR-ed into the flags, so stored flags of 1 are written as 9. Each vertex
      /// goes through WriteSplineVertex with the Polyline3DVertex flag.
      /// </summary>
      private void WritePolyline3D(DxfPolyline3D polyline3D)
      {
         WriteEntityCommon(polyline3D);
         WriteSubclassMarker("AcDb3dPolyline");
         WriteValue(66, (short)1);
         WriteValue(70, (short)(8 | (short)polyline3D.Flags));
         polyline3D.WriteCustomData(this);
         foreach (DxfVertex3D vertex in polyline3D.Vertices)
            WriteSplineVertex(vertex, VertexFlags.Polyline3DVertex);
         WriteEntityHeader(polyline3D.SeqEnd);
      }

      #endregion
   }
}
