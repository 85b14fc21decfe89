/*
 * Parses DXF tag streams into solid, text, attribute definition, attribute, multiline text, 3D
 * face and hatch entities. Each entity reader registers a builder with documentBuilder and
 * consumes tags until the next group code 0. In that loop, group 100 subclass markers are sent to
 * a subclass reader or to ReadSubEntity, and every other tag goes to a TrySet or Parse method. A
 * true result from those methods means the tag was handled and the reader has moved on. On false,
 * the caller calls AdvanceToken itself, so no loop can stall on an unknown tag. Text handling is
 * layered: attribute definitions fall through to attributes, attributes fall through to plain
 * text, and each chain ends in TryReadCommonGroup.
 */
using System;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO;
using Math = System.Math;

/// <summary>
/// DXF file loader.
/// </summary>
public partial class DxfReader : IDisposable
{
    /// <summary>
    /// Builds a solid from its tags. Corner coordinates are collected in a local four-slot nullable
    /// array, which is shared with the subclass reader and TrySetSolidValue. The filled slots are
    /// copied into solid.Points only after the whole entity has been read.
    /// </summary>
    private void ReadSolid(DxfSolid solid)
    {
        // The builder is added to documentBuilder before any tag is read, so it is listed even
        // when the entity carries no tags.
        EntityBuilder builder = new EntityBuilder(solid);
        documentBuilder.EntityBuilders.Add(builder);
        // Slots 0 to 3 take the 10/20/30, 11/21/31, 12/22/32 and 13/23/33 groups. A slot stays
        // null when no coordinate of that corner appeared.
        Point3D?[] array = new Point3D?[4];
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            // A group 100 tag names a subclass. One lookup key starts ReadSolidSubclass, another
            // hands the tag to ReadSubEntity, and any other marker is skipped.
            if (tagReader.GroupCode == 100)
            {
                string text = (string)tagReader.Value;
                if (!(text == StringLookup.GetString(75968)))
                {
                    if (text == StringLookup.GetString(75922))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else
                {
                    ReadSolidSubclass(builder, solid, array);
                }
            }
            else if (!TrySetSolidValue(builder, solid, array))
            {
                AdvanceToken();
            }
        }
        // Filled slots are appended in index order with the gaps closed up. If only corners 0 and
        // 2 were given, Points ends with two entries, and the second is corner 2.
        for (int i = 0; i < array.Length; i++)
        {
            Point3D? point3D = array[i];
            if (point3D.HasValue)
            {
                solid.Points.Add(point3D.Value);
            }
        }
    }

    /// <summary>
    /// Reads tags until the subclass check reports the end. The ExpectString/TryMatchString pair with the same lookup
    /// key marks where it begins and ends.
    /// </summary>
    private void ReadSolidSubclass(EntityBuilder builder, DxfSolid solid, Point3D?[] points)
    {
        ExpectString(StringLookup.GetString(75911));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(75911)))
        {
            if (!TrySetSolidValue(builder, solid, points))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Applies one solid tag. Each coordinate group rebuilds its corner from the previous value and
    /// fills the coordinates not yet seen with 0. For example, 10=1 then 20=2 leaves points[0] at
    /// (1, 2, 0). Unknown groups go to TryReadCommonGroup, and its result is returned unchanged.
    /// </summary>
    private bool TrySetSolidValue(EntityBuilder builder, DxfSolid solid, Point3D?[] points)
    {
        switch (tagReader.GroupCode)
        {
            case 10:
                points[0] = new Point3D((double)tagReader.Value, points[0]?.Y ?? 0.0, points[0]?.Z ?? 0.0);
                break;
            case 20:
                points[0] = new Point3D(points[0]?.X ?? 0.0, (double)tagReader.Value, points[0]?.Z ?? 0.0);
                break;
            case 30:
                points[0] = new Point3D(points[0]?.X ?? 0.0, points[0]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 11:
                points[1] = new Point3D((double)tagReader.Value, points[1]?.Y ?? 0.0, points[1]?.Z ?? 0.0);
                break;
            case 21:
                points[1] = new Point3D(points[1]?.X ?? 0.0, (double)tagReader.Value, points[1]?.Z ?? 0.0);
                break;
            case 31:
                points[1] = new Point3D(points[1]?.X ?? 0.0, points[1]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 12:
                points[2] = new Point3D((double)tagReader.Value, points[2]?.Y ?? 0.0, points[2]?.Z ?? 0.0);
                break;
            case 22:
                points[2] = new Point3D(points[2]?.X ?? 0.0, (double)tagReader.Value, points[2]?.Z ?? 0.0);
                break;
            case 32:
                points[2] = new Point3D(points[2]?.X ?? 0.0, points[2]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 13:
                points[3] = new Point3D((double)tagReader.Value, points[3]?.Y ?? 0.0, points[3]?.Z ?? 0.0);
                break;
            case 23:
                points[3] = new Point3D(points[3]?.X ?? 0.0, (double)tagReader.Value, points[3]?.Z ?? 0.0);
                break;
            case 33:
                points[3] = new Point3D(points[3]?.X ?? 0.0, points[3]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 39:
                solid.Thickness = (double)tagReader.Value;
                break;
            // The extrusion axis is read, changed in one component and written back. This keeps
            // the other two components from earlier tags or from the default.
            case 210:
            {
                Vector3D zAxis2 = solid.ZAxis;
                zAxis2.X = (double)tagReader.Value;
                solid.ZAxis = zAxis2;
                break;
            }
            case 220:
            {
                Vector3D zAxis = solid.ZAxis;
                zAxis.Y = (double)tagReader.Value;
                solid.ZAxis = zAxis;
                break;
            }
            case 230:
            {
                Vector3D zAxis3 = solid.ZAxis;
                zAxis3.Z = (double)tagReader.Value;
                solid.ZAxis = zAxis3;
                break;
            }
            default:
                return TryReadCommonGroup(builder);
        }
        // Every handled case breaks to here, so a true result from the switch always means the tag
        // has been consumed.
        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Reads a plain text entity. The 73 passed on tells TrySetTextValue which group code carries
    /// the vertical alignment. The attribute readers pass 74 to the same helper instead.
    /// </summary>
    private void ReadText(DxfText text)
    {
        EntityBuilder builder = new EntityBuilder(text);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string text2 = (string)tagReader.Value;
                if (!(text2 == StringLookup.GetString(75881)))
                {
                    if (text2 == StringLookup.GetString(75816))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else
                {
                    // Inside the subclass block, tags go through the same TrySetTextValue, so text
                    // values are accepted both inside and outside the marker.
                    ReadTextSubclass(builder, text, 73);
                }
            }
            else if (!TrySetTextValue(builder, text, 73))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Shared by the text, attribute and attribute-definition readers. It passes
    /// verticalAlignGroupCode through unchanged, so an attribute's text subclass reads its vertical
    /// alignment from group 74.
    /// </summary>
    private void ReadTextSubclass(EntityBuilder builder, DxfText text, int verticalAlignGroupCode)
    {
        ExpectString(StringLookup.GetString(76245));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76245)))
        {
            if (!TrySetTextValue(builder, text, verticalAlignGroupCode))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// The vertical alignment code is tested before the switch because it is a parameter, not a
    /// constant. With 74 passed, group 73 matches nothing here and reaches TryReadCommonGroup. With
    /// 73 passed, group 74 does the same.
    /// </summary>
    private bool TrySetTextValue(EntityBuilder builder, DxfText text, int verticalAlignGroupCode)
    {
        if (tagReader.GroupCode == verticalAlignGroupCode)
        {
            text.VerticalAlignment = (TextVerticalAlignment)tagReader.Value;
            AdvanceToken();
            return true;
        }

        switch (tagReader.GroupCode)
        {
            case 1:
                text.Text = (string)tagReader.Value;
                break;
            case 7:
            {
                text.Style = GetOrAddTextStyle((string)tagReader.Value);
                break;
            }
            // AlignmentPoint1 is a struct. Each component is set on a local copy that is then
            // written back, which keeps the other coordinates.
            case 10:
            {
                Point3D alignmentPoint2 = text.AlignmentPoint1;
                alignmentPoint2.X = (double)tagReader.Value;
                text.AlignmentPoint1 = alignmentPoint2;
                break;
            }
            case 20:
            {
                Point3D alignmentPoint = text.AlignmentPoint1;
                alignmentPoint.Y = (double)tagReader.Value;
                text.AlignmentPoint1 = alignmentPoint;
                break;
            }
            case 30:
            {
                Point3D alignmentPoint3 = text.AlignmentPoint1;
                alignmentPoint3.Z = (double)tagReader.Value;
                text.AlignmentPoint1 = alignmentPoint3;
                break;
            }
            // AlignmentPoint2 is nullable, and a missing point starts from Point3D.Zero. A lone 11
            // tag of 5 therefore yields (5, 0, 0), and any one of 11, 21 or 31 makes the point
            // non-null.
            case 11:
            {
                Point3D alignmentPoint5 = text.AlignmentPoint2 ?? Point3D.Zero;
                alignmentPoint5.X = (double)tagReader.Value;
                text.AlignmentPoint2 = alignmentPoint5;
                break;
            }
            case 21:
            {
                Point3D alignmentPoint4 = text.AlignmentPoint2 ?? Point3D.Zero;
                alignmentPoint4.Y = (double)tagReader.Value;
                text.AlignmentPoint2 = alignmentPoint4;
                break;
            }
            case 31:
            {
                Point3D alignmentPoint6 = text.AlignmentPoint2 ?? Point3D.Zero;
                alignmentPoint6.Z = (double)tagReader.Value;
                text.AlignmentPoint2 = alignmentPoint6;
                break;
            }
            case 39:
                text.Thickness = (double)tagReader.Value;
                break;
            case 40:
                text.Height = (double)tagReader.Value;
                break;
            case 41:
                text.WidthFactor = (double)tagReader.Value;
                break;
            // Angles arrive in degrees and are stored in radians, so 90 becomes about 1.5708.
            case 50:
                text.Rotation = (double)tagReader.Value * (Math.PI / 180.0);
                break;
            case 51:
                text.ObliqueAngle = (double)tagReader.Value * (Math.PI / 180.0);
                break;
            case 71:
                text.TextGenerationFlags = (TextGenerationFlags)tagReader.Value;
                break;
            case 72:
                text.HorizontalAlignment = (TextHorizontalAlignment)tagReader.Value;
                break;
            case 210:
            {
                Vector3D zAxis2 = text.ZAxis;
                zAxis2.X = (double)tagReader.Value;
                text.ZAxis = zAxis2;
                break;
            }
            case 220:
            {
                Vector3D zAxis = text.ZAxis;
                zAxis.Y = (double)tagReader.Value;
                text.ZAxis = zAxis;
                break;
            }
            case 230:
            {
                Vector3D zAxis3 = text.ZAxis;
                zAxis3.Z = (double)tagReader.Value;
                text.ZAxis = zAxis3;
                break;
            }
            default:
                return TryReadCommonGroup(builder);
        }

        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Three subclass markers are recognised here. One opens the attribute-definition block, one
    /// opens the text block read with vertical alignment on group 74, and one goes to
    /// ReadSubEntity. Tags outside those blocks pass through TrySetAttributeDefinitionValue.
    /// </summary>
    private void ReadAttributeDefinition(DxfAttributeDefinition attdef)
    {
        EntityBuilder builder = new EntityBuilder(attdef);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string text = (string)tagReader.Value;
                if (!(text == StringLookup.GetString(76435)))
                {
                    if (!(text == StringLookup.GetString(76398)))
                    {
                        if (text == StringLookup.GetString(76373))
                        {
                            ReadSubEntity(builder);
                        }
                        else
                        {
                            AdvanceToken();
                        }
                    }
                    else
                    {
                        // The attribute definition is handed over as a DxfText so the shared text
                        // reader fills its text properties. The code 74 matches the group the
                        // attribute handlers use for vertical alignment.
                        ReadTextSubclass(builder, attdef, 74);
                    }
                }
                else
                {
                    ReadAttributeDefinitionSubclass(builder, attdef);
                }
            }
            else if (!TrySetAttributeDefinitionValue(builder, attdef))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadAttributeDefinitionSubclass(EntityBuilder builder, DxfAttributeDefinition attdef)
    {
        ExpectString(StringLookup.GetString(76349));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76349)))
        {
            if (!TrySetAttributeDefinitionValue(builder, attdef))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Group 3, the prompt, is the only code specific to attribute definitions. Every other code
    /// goes to TrySetAttributeValue, so a definition also accepts all attribute and text groups.
    /// </summary>
    private bool TrySetAttributeDefinitionValue(EntityBuilder builder, DxfAttributeDefinition attrib)
    {
        if (tagReader.GroupCode != 3)
        {
            return TrySetAttributeValue(builder, attrib);
        }

        attrib.PromptString = (string)tagReader.Value;
        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Follows the same routing as ReadAttributeDefinition but without the prompt group. Tags
    /// outside the recognised blocks go through TrySetAttributeValue.
    /// </summary>
    private void ReadAttribute(DxfAttribute attrib)
    {
        EntityBuilder builder = new EntityBuilder(attrib);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string text = (string)tagReader.Value;
                if (!(text == StringLookup.GetString(76309)))
                {
                    if (!(text == StringLookup.GetString(76796)))
                    {
                        if (text == StringLookup.GetString(76760))
                        {
                            ReadSubEntity(builder);
                        }
                        else
                        {
                            AdvanceToken();
                        }
                    }
                    else
                    {
                        ReadTextSubclass(builder, attrib, 74);
                    }
                }
                else
                {
                    ReadAttributeSubclass(builder, attrib);
                }
            }
            else if (!TrySetAttributeValue(builder, attrib))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadAttributeSubclass(EntityBuilder builder, DxfAttribute attrib)
    {
        ExpectString(StringLookup.GetString(76691));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76691)))
        {
            if (!TrySetAttributeValue(builder, attrib))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Handles the attribute-only groups and passes the rest to TrySetTextValue with 74 as the
    /// vertical alignment code. Case 74 is matched here first, so the parameter check in
    /// TrySetTextValue matters only when ReadTextSubclass calls it directly.
    /// </summary>
    private bool TrySetAttributeValue(EntityBuilder builder, DxfAttributeBase baseAttrib)
    {
        switch (tagReader.GroupCode)
        {
            case 2:
                baseAttrib.TagString = (string)tagReader.Value;
                break;
            case 70:
                // The boxed value is unboxed as short before the enum cast. Unboxing to any other
                // type throws, so these groups must arrive from the tag reader as shorts.
                baseAttrib.AttributeFlags = (AttributeFlags)(short)tagReader.Value;
                break;
            case 74:
                baseAttrib.VerticalAlignment = (TextVerticalAlignment)(short)tagReader.Value;
                break;
            case 280:
                baseAttrib.LockPosition = ByteToBool((byte)tagReader.Value);
                break;
            // Group 101 starts an embedded multiline text, which gets its own MTextBuilder in the
            // document's builder list. It takes the attribute's color and color name as they stand
            // at this point, so color tags read after it are not copied.
            case 101:
            {
                baseAttrib.Mtext = new DxfMText();
                MTextBuilder mTextBuilder = new MTextBuilder(baseAttrib.Mtext);
                documentBuilder.EntityBuilders.Add(mTextBuilder);
                baseAttrib.Mtext.Color = baseAttrib.Color;
                mTextBuilder.ColorName = builder.ColorName;
                // ReadMTextContents stops on group 0 or 101 without consuming it. This case
                // therefore returns at once instead of advancing, and the calling loop sees that
                // stopping tag.
                ReadMTextContents(mTextBuilder);
                return true;
            }
            // Outside the text subclass these groups are consumed and dropped. Alignment point 2,
            // generation flags and horizontal alignment are stored only when they arrive through
            // ReadTextSubclass, which calls TrySetTextValue directly.
            case 11:
            case 21:
            case 31:
            case 71:
            case 72:
            case 73:
                break;
            default:
                return TrySetTextValue(builder, baseAttrib, 74);
        }

        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Reads the tags of an embedded multiline text; the first AdvanceToken moves past the opening
    /// 101 tag. Unlike the entity readers, it also stops at a further 101 and leaves that tag for
    /// the caller, so TrySetMTextValue's own 101 case is not reached from this loop.
    /// </summary>
    private void ReadMTextContents(MTextBuilder builder)
    {
        DxfMText mText = (DxfMText)builder.Entity;
        AdvanceToken();
        while (tagReader.GroupCode != 0 && tagReader.GroupCode != 101)
        {
            if (!TrySetMTextValue(builder, mText))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Uses the same loop as the other entity readers. TrySetMTextValue applies the tags both
    /// inside and outside the subclass block.
    /// </summary>
    private void ReadMText(DxfMText mtext)
    {
        EntityBuilder builder = new EntityBuilder(mtext);
        documentBuilder.EntityBuilders.Add(builder);
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string text = (string)tagReader.Value;
                if (!(text == StringLookup.GetString(76656)))
                {
                    if (text == StringLookup.GetString(76646))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else
                {
                    ReadMTextSubclass(builder, mtext);
                }
            }
            else if (!TrySetMTextValue(builder, mtext))
            {
                AdvanceToken();
            }
        }
    }

    private void ReadMTextSubclass(EntityBuilder builder, DxfMText mtext)
    {
        ExpectString(StringLookup.GetString(76614));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76614)))
        {
            if (!TrySetMTextValue(builder, mtext))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Applies one multiline-text tag. Background fill groups create BackgroundFillInfo on first
    /// use, so whichever of 63, 421, 431, 45 or 441 comes first allocates it, and the others reuse
    /// it.
    /// </summary>
    private bool TrySetMTextValue(EntityBuilder builder, DxfMText mtext)
    {
        switch (tagReader.GroupCode)
        {
            case 1:
            case 3:
                // Groups 1 and 3 are concatenated in the order read, so text split across several
                // tags is rebuilt in sequence. When Text is null, += yields just the chunk,
                // because C# concatenation treats null as empty.
                mtext.Text += (string)tagReader.Value;
                break;
            case 7:
            {
                string name = (string)tagReader.Value;
                mtext.Style = GetOrAddTextStyle(name);
                break;
            }
            case 10:
            {
                Point3D insertionPoint2 = mtext.InsertionPoint;
                insertionPoint2.X = (double)tagReader.Value;
                mtext.InsertionPoint = insertionPoint2;
                break;
            }
            case 20:
            {
                Point3D insertionPoint = mtext.InsertionPoint;
                insertionPoint.Y = (double)tagReader.Value;
                mtext.InsertionPoint = insertionPoint;
                break;
            }
            case 30:
            {
                Point3D insertionPoint3 = mtext.InsertionPoint;
                insertionPoint3.Z = (double)tagReader.Value;
                mtext.InsertionPoint = insertionPoint3;
                break;
            }
            // Groups 11/21/31 set the text direction one component at a time. A group 50 read
            // later replaces the whole vector.
            case 11:
            {
                Vector3D xAxis2 = mtext.XAxis;
                xAxis2.X = (double)tagReader.Value;
                mtext.XAxis = xAxis2;
                break;
            }
            case 21:
            {
                Vector3D xAxis = mtext.XAxis;
                xAxis.Y = (double)tagReader.Value;
                mtext.XAxis = xAxis;
                break;
            }
            case 31:
            {
                Vector3D xAxis3 = mtext.XAxis;
                xAxis3.Z = (double)tagReader.Value;
                mtext.XAxis = xAxis3;
                break;
            }
            case 40:
                mtext.Height = (double)tagReader.Value;
                break;
            case 41:
                mtext.ReferenceRectangleWidth = (double)tagReader.Value;
                break;
            case 44:
                mtext.LineSpacingFactor = (double)tagReader.Value;
                break;
            case 46:
                mtext.ReferenceRectangleHeight = (double)tagReader.Value;
                break;
            case 90:
                // The value is unboxed as int and then cut to its low 8 bits before the flags
                // cast, so 0x103 becomes 3.
                mtext.BackgroundFillFlags = (BackgroundFillFlags)(byte)(int)tagReader.Value;
                break;
            case 63:
                if (mtext.BackgroundFillInfo == null)
                {
                    mtext.BackgroundFillInfo = new BackgroundFillInfo();
                }

                // A color index from 63 and an RGB value from 421 both overwrite Color, so
                // whichever of the two is read last wins.
                mtext.BackgroundFillInfo.Color = Color.CreateFromColorIndex((short)tagReader.Value);
                break;
            case 421:
                if (mtext.BackgroundFillInfo == null)
                {
                    mtext.BackgroundFillInfo = new BackgroundFillInfo();
                }

                mtext.BackgroundFillInfo.Color = Color.CreateFromRgb((int)tagReader.Value);
                break;
            case 431:
            {
                if (mtext.BackgroundFillInfo == null)
                {
                    mtext.BackgroundFillInfo = new BackgroundFillInfo();
                }

                // Only a value with exactly one '$' splits into two parts and changes the color.
                // With none or several, the tag is consumed without effect.
                string[] array = ((string)tagReader.Value).Split(new[] { '$' }, StringSplitOptions.None);
                if (array != null && array.Length == 2)
                {
                    // The new color keeps the existing color's Data value, so a 63 or 421 tag read
                    // earlier still contributes to it.
                    mtext.BackgroundFillInfo.Color = Color.CreateFromData(mtext.BackgroundFillInfo.Color.Data, array[0], array[1]);
                }

                break;
            }
            case 45:
                if (mtext.BackgroundFillInfo == null)
                {
                    mtext.BackgroundFillInfo = new BackgroundFillInfo();
                }

                mtext.BackgroundFillInfo.BorderOffsetFactor = (double)tagReader.Value;
                break;
            case 441:
                if (mtext.BackgroundFillInfo == null)
                {
                    mtext.BackgroundFillInfo = new BackgroundFillInfo();
                }

                // In C#'s default unchecked context the int is reinterpreted bit for bit as uint,
                // so -1 becomes 0xFFFFFFFF.
                mtext.BackgroundFillInfo.Transparency = new Transparency((uint)(int)tagReader.Value);
                break;
            case 50:
            {
                // The rotation in degrees becomes a unit direction in the XY plane, so 90 gives
                // about (0, 1, 0). This replaces any earlier 11/21/31 components, but later ones
                // still adjust it.
                double angle = (double)tagReader.Value * (Math.PI / 180.0);
                mtext.XAxis = new Vector3D(Math.Cos(angle), Math.Sin(angle), 0.0);
                break;
            }
            case 71:
                mtext.AttachmentPoint = (AttachmentPoint)(short)tagReader.Value;
                break;
            case 72:
                mtext.DrawingDirection = (DrawingDirection)(short)tagReader.Value;
                break;
            case 73:
                mtext.LineSpacingStyle = (LineSpacingStyle)(short)tagReader.Value;
                break;
            case 210:
            {
                Vector3D zAxis2 = mtext.ZAxis;
                zAxis2.X = (double)tagReader.Value;
                mtext.ZAxis = zAxis2;
                break;
            }
            case 220:
            {
                Vector3D zAxis = mtext.ZAxis;
                zAxis.Y = (double)tagReader.Value;
                mtext.ZAxis = zAxis;
                break;
            }
            case 230:
            {
                Vector3D zAxis3 = mtext.ZAxis;
                zAxis3.Z = (double)tagReader.Value;
                mtext.ZAxis = zAxis3;
                break;
            }
            // Group 101 opens a column block. ReadMTextColumns stops on the tag that ends the
            // block without consuming it, so its result is returned without the AdvanceToken
            // below.
            case 101:
                return ReadMTextColumns(builder, mtext);
            default:
                return TryReadCommonGroup(builder);
        }

        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Reads tags after a 101 marker until group 0 or another 101, advancing in the loop header so
    /// each tag is consumed exactly once. The listed codes and any code without a case are skipped.
    /// The method always returns true.
    /// </summary>
    private bool ReadMTextColumns(EntityBuilder builder, DxfMText mtext)
    {
        AdvanceToken();
        for (; tagReader.GroupCode != 0 && tagReader.GroupCode != 101; AdvanceToken())
        {
            switch (tagReader.GroupCode)
            {
                case 21:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 70:
                case 72:
                    break;
                case 71:
                {
                    // A non-zero column type replaces ColumnsData with a fresh object, which drops
                    // any width, gutter or heights read before it. A zero type leaves ColumnsData
                    // as it was.
                    ColumnType columnType = (ColumnType)(short)tagReader.Value;
                    if (columnType != 0)
                    {
                        mtext.ColumnsData = new ColumnsData
                        {
                            ColumnType = columnType
                        };
                    }

                    break;
                }
                // Groups 44, 45, 73, 74 and 46 write through ColumnsData, so it must already
                // exist, as it does after a non-zero group 71 earlier in the block.
                case 44:
                    mtext.ColumnsData.ColumnWidth = (double)tagReader.Value;
                    break;
                case 45:
                    mtext.ColumnsData.Gutter = (double)tagReader.Value;
                    break;
                case 73:
                    mtext.ColumnsData.AutoHeight = ShortToBool((short)tagReader.Value);
                    break;
                case 74:
                    mtext.ColumnsData.FlowReversed = ShortToBool((short)tagReader.Value);
                    break;
                // Each group 46 appends one column with that height, so the columns keep the order
                // of their tags, and three 46 tags yield three columns.
                case 46:
                    mtext.ColumnsData.Columns.Add(new ColumnData
                    {
                        Height = (double)tagReader.Value
                    });
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Collects corners the same way as ReadSolid. Four nullable slots are filled by
    /// TrySet3DFaceValue, then copied to face.Points after the loop, skipping unfilled slots.
    /// </summary>
    private void Read3DFace(Dxf3DFace face)
    {
        EntityBuilder builder = new EntityBuilder(face);
        documentBuilder.EntityBuilders.Add(builder);
        Point3D?[] array = new Point3D?[4];
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string text = (string)tagReader.Value;
                if (!(text == StringLookup.GetString(76620)))
                {
                    if (text == StringLookup.GetString(76595))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else
                {
                    Read3DFaceSubclass(builder, face, array);
                }
            }
            else if (!TrySet3DFaceValue(builder, face, array))
            {
                AdvanceToken();
            }
        }
        for (int i = 0; i < array.Length; i++)
        {
            Point3D? point3D = array[i];
            if (point3D.HasValue)
            {
                face.Points.Add(point3D.Value);
            }
        }
    }

    private void Read3DFaceSubclass(EntityBuilder builder, Dxf3DFace face, Point3D?[] points)
    {
        ExpectString(StringLookup.GetString(76600));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76600)))
        {
            if (!TrySet3DFaceValue(builder, face, points))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Uses the same coordinate groups and zero-filling as TrySetSolidValue. Group 70 is the only
    /// face-specific case. There are no thickness or extrusion cases, so 39 and 210 to 230 go to
    /// TryReadCommonGroup.
    /// </summary>
    private bool TrySet3DFaceValue(EntityBuilder builder, Dxf3DFace face, Point3D?[] points)
    {
        switch (tagReader.GroupCode)
        {
            case 10:
                points[0] = new Point3D((double)tagReader.Value, points[0]?.Y ?? 0.0, points[0]?.Z ?? 0.0);
                break;
            case 20:
                points[0] = new Point3D(points[0]?.X ?? 0.0, (double)tagReader.Value, points[0]?.Z ?? 0.0);
                break;
            case 30:
                points[0] = new Point3D(points[0]?.X ?? 0.0, points[0]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 11:
                points[1] = new Point3D((double)tagReader.Value, points[1]?.Y ?? 0.0, points[1]?.Z ?? 0.0);
                break;
            case 21:
                points[1] = new Point3D(points[1]?.X ?? 0.0, (double)tagReader.Value, points[1]?.Z ?? 0.0);
                break;
            case 31:
                points[1] = new Point3D(points[1]?.X ?? 0.0, points[1]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 12:
                points[2] = new Point3D((double)tagReader.Value, points[2]?.Y ?? 0.0, points[2]?.Z ?? 0.0);
                break;
            case 22:
                points[2] = new Point3D(points[2]?.X ?? 0.0, (double)tagReader.Value, points[2]?.Z ?? 0.0);
                break;
            case 32:
                points[2] = new Point3D(points[2]?.X ?? 0.0, points[2]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 13:
                points[3] = new Point3D((double)tagReader.Value, points[3]?.Y ?? 0.0, points[3]?.Z ?? 0.0);
                break;
            case 23:
                points[3] = new Point3D(points[3]?.X ?? 0.0, (double)tagReader.Value, points[3]?.Z ?? 0.0);
                break;
            case 33:
                points[3] = new Point3D(points[3]?.X ?? 0.0, points[3]?.Y ?? 0.0, (double)tagReader.Value);
                break;
            case 70:
                // The invisible edge flags are passed through SetInvisibleEdgeFlags rather than assigned to a
                // property.
                face.SetInvisibleEdgeFlags((InvisibleEdgeFlags)(short)tagReader.Value);
                break;
            default:
                return TryReadCommonGroup(builder);
        }
        AdvanceToken();
        return true;
    }

    /// <summary>
    /// Uses a HatchBuilder instead of a plain EntityBuilder and keeps three values across tags: an
    /// elevation point, a first-edge flag that starts true, and gradient color info that starts
    /// null. They are passed by reference to ParseHatchTag both here and in ReadHatchSubclass, so a
    /// value set inside the subclass block is still seen by the tags read after it.
    /// </summary>
    private void ReadHatch(DxfHatch hatch)
    {
        HatchBuilder builder = new HatchBuilder(hatch);
        documentBuilder.EntityBuilders.Add(builder);
        Point3D? value = null;
        bool flag = true;
        DxfGradientColor gradientInfo = null;
        AdvanceToken();
        while (tagReader.GroupCode != 0)
        {
            if (tagReader.GroupCode == 100)
            {
                string text = (string)tagReader.Value;
                if (!(text == StringLookup.GetString(76591)))
                {
                    if (text == StringLookup.GetString(76544))
                    {
                        ReadSubEntity(builder);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else
                {
                    ReadHatchSubclass(builder, hatch, ref value, ref flag, ref gradientInfo);
                }
            }
            else if (!ParseHatchTag(builder, hatch, ref value, ref flag, ref gradientInfo))
            {
                AdvanceToken();
            }
        }
    }

    /// <summary>
    /// Passes the caller's ref state unchanged to ParseHatchTag for every tag in the block. The
    /// block therefore continues the same parse state instead of starting fresh.
    /// </summary>
    private void ReadHatchSubclass(HatchBuilder builder, DxfHatch hatch, ref Point3D? elevationPoint, ref bool isFirstEdge, ref DxfGradientColor gradientInfo)
    {
        ExpectString(StringLookup.GetString(76997));
        AdvanceToken();
        while (!TryMatchString(StringLookup.GetString(76997)))
        {
            if (!ParseHatchTag(builder, hatch, ref elevationPoint, ref isFirstEdge, ref gradientInfo))
            {
                AdvanceToken();
            }
        }
    }
}
