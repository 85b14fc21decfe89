/*
 * Reads the object records of a DXF tag stream (dictionaries, fields, field lists, multiline
 * styles, ID buffers, placeholders, plot settings, table styles and cell style maps) into model
 * objects. Most top-level readers create a builder, register it with documentBuilder, set up
 * extension data and then walk code 100 subclass markers until the next code 0 tag. A recognised
 * marker hands off to an entries loop that calls a per-tag method, which returns true when it has
 * already moved the shared tagReader on and false when the caller must skip the current tag. Most
 * handles are queued in builders and resolved after the whole file is read, while text styles and
 * line types inside cell styles are looked up at once and multiline element line type names go
 * into a reader-level list. Cell styles are read as nested blocks opened by code 1 start strings
 * and closed by code 309 end strings.
 */
using System;
using System.Collections.Generic;
using QUAVIRA;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.IO
{
    public partial class DxfReader : IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Builds a plain dictionary from the tags that follow its type record. The builder is
        /// added to EntityBuilders before any tag is read, so the later resolution pass can reach
        /// the dictionary. The loop stops only at a code 0 tag, which begins the next record;
        /// between subclass sections only code 100 markers are allowed.
        /// </summary>
        private void ReadDictionary(DxfDictionary dictionary)
        {
            DictionaryBuilder dictionaryBuilder = new DictionaryBuilder(dictionary);
            documentBuilder.EntityBuilders.Add(dictionaryBuilder);
            // After this call the loop needs the current tag to be code 100 or code 0. Any other
            // code at this level throws a DxfException instead of being skipped.
            dictionary.AllocateExtensionData(this, dictionaryBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    // "AcDbDictionary" is accepted here as the subclass marker of a plain
                    // dictionary. Every other 100 marker is stepped over.
                    if ((string)tagReader.Value == "AcDbDictionary")
                        ReadDictionaryEntries(dictionaryBuilder, dictionary);
                    else
                        // Not part of dictionary
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected dictionary record-type code.");
            }
        }

        /// <summary>
        /// Reads the body of one AcDbDictionary subclass. ExpectString checks the marker under the
        /// reader, and the reader then steps off it so the loop starts on the first entry tag.
        /// </summary>
        private void ReadDictionaryEntries(DictionaryBuilder dictionaryBuilder, DxfDictionary dictionary)
        {
            ExpectString("AcDbDictionary");
            AdvanceToken();
            // The entry is kept across iterations and passed by reference, so a name tag and the
            // handle tag after it, read in separate calls, still meet on the same entry.
            DxfDictionaryEntry entry = null;
            while (!TryMatchString("AcDbDictionary"))
            {
                // A false result means neither this reader nor the common group reader used the
                // tag, so the loop advances once to skip it. A true result means the callee has
                // already moved on.
                if (!ReadDictionaryEntry(dictionaryBuilder, dictionary, ref entry))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Handles one tag of a dictionary body. Codes 280, 281, 3, 350 and 360 are applied here
        /// and advance the reader. Every other code goes to the dictionary's TryReadCommonGroup,
        /// whose result is passed back unchanged.
        /// </summary>
        private bool ReadDictionaryEntry(DictionaryBuilder dictionaryBuilder, DxfDictionary dictionary, ref DxfDictionaryEntry entry)
        {
            switch (tagReader.GroupCode)
            {
                case 280:
                    // The byte is turned into a bool by ConvertToBool rather than being cast
                    // directly.
                    dictionary.HardOwner = ByteToBool((byte)tagReader.Value);
                    break;
                case 281:
                    // The byte goes straight into the enum, so a value that has no named member is
                    // kept as its number.
                    dictionary.DuplicateRecordCloning = (DuplicateRecordCloning)(byte)tagReader.Value;
                    break;
                case 3:
                    // Each code 3 tag opens a new entry. The 350 or 360 tag that follows binds its
                    // handle to this entry through the ref parameter.
                    entry = new DxfDictionaryEntry();
                    entry.Name = (string)tagReader.Value;
                    // The entry joins the dictionary as soon as its name is read, before its value
                    // handle is known. A name with no following handle tag leaves an entry whose
                    // value is never set here.
                    dictionary.Entries.Add(entry);
                    break;
                case 350:
                    // The handle is queued rather than resolved because the target object may not
                    // have been read yet. The DictionaryEntryBuilder resolves it against the entry
                    // most recently opened by a code 3 tag.
                    ulong handle = (ulong)tagReader.Value;
                    // Entry builders go into GroupBuilders, not EntityBuilders. The handle is held
                    // with both the dictionary and the entry until that list is processed.
                    documentBuilder.GroupBuilders.Add(new DictionaryEntryBuilder(dictionary, entry, handle));
                    break;
                case 360:
                    // A 360 tag is a hard-owner reference. The flag is set on the current entry,
                    // so a 360 tag that comes before any code 3 tag finds a null entry.
                    entry.ValueReferenceIsHard = true;
                    // Apart from the hard-reference flag set just above, this is handled the same
                    // as a 350 tag.
                    ulong handleHard = (ulong)tagReader.Value;
                    documentBuilder.GroupBuilders.Add(new DictionaryEntryBuilder(dictionary, entry, handleHard));
                    break;
                default:
                    // Unknown codes are offered to the object's own reader. A false result makes
                    // the caller advance one record, so the tag is skipped.
                    return dictionary.TryReadCommonGroup(this, dictionaryBuilder);
            }
            AdvanceToken();
            // Returns true to tell the caller the reader has already advanced, so it must not
            // advance again.
            return true;
        }

        /// <summary>
        /// Reads a dictionary that also carries a default value. Its AcDbDictionary section reuses
        /// the plain dictionary entry reader, which means a DefaultDictionaryBuilder and a
        /// DxfDictionaryWithDefault are accepted wherever the plain builder and dictionary types
        /// are expected. Name entries and the default handle are read from separate subclass
        /// sections.
        /// </summary>
        private void ReadDictionaryWithDefault(DxfDictionaryWithDefault dictionary)
        {
            DefaultDictionaryBuilder dictionaryBuilder = new DefaultDictionaryBuilder(dictionary);
            documentBuilder.EntityBuilders.Add(dictionaryBuilder);
            dictionary.AllocateExtensionData(this, dictionaryBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string classType = (string)tagReader.Value;
                    if (classType == "AcDbDictionary")
                    {
                        ReadDictionaryEntries(dictionaryBuilder, dictionary);
                    } else if (classType == "AcDbDictionaryWithDefault")
                    {
                        ReadDefaultEntries(dictionaryBuilder, dictionary);
                    } else // Not dictionary or dictionary with default data
                    {
                        AdvanceToken();
                    }
                }
                else
                    throw new DxfException(
                        "Expected dictionary with default record-type code.");
            }
        }

        /// <summary>
        /// Reads the AcDbDictionaryWithDefault section, which in this reader holds only the default
        /// value handle. The same skip-on-false loop as the other entry readers applies.
        /// </summary>
        private void ReadDefaultEntries(DefaultDictionaryBuilder dictionaryBuilder, DxfDictionaryWithDefault dictionary)
        {
            ExpectString("AcDbDictionaryWithDefault");
            AdvanceToken();
            while (!TryMatchString("AcDbDictionaryWithDefault"))
            {
                if (!ReadDefaultEntry(dictionaryBuilder, dictionary))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Only code 340 is handled here. If several 340 tags appear, each overwrites
        /// DefaultHandle, so the last one in the file wins.
        /// </summary>
        private bool ReadDefaultEntry(DefaultDictionaryBuilder dictionaryBuilder, DxfDictionaryWithDefault dictionary)
        {
            if (tagReader.GroupCode == 340)
            {
                ulong handle = (ulong)tagReader.Value;
                // Only the handle is kept. The default value is resolved later through the
                // builder, once every object has been read.
                dictionaryBuilder.DefaultHandle = handle;
            }
            else
            {
                return dictionary.TryReadCommonGroup(this, dictionaryBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a dictionary variable under the DictionaryVariables subclass. A generic
        /// ObjectBuilder is used, as no handles are queued for this object here.
        /// </summary>
        private void ReadDictionaryVariable(DxfDictionaryVariable dictionary)
        {
            ObjectBuilder dictionaryBuilder = new ObjectBuilder(dictionary);
            documentBuilder.EntityBuilders.Add(dictionaryBuilder);
            dictionary.AllocateExtensionData(this, dictionaryBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "DictionaryVariables")
                        ReadVariableEntries(dictionaryBuilder, dictionary);
                    else
                        // Not part of dictionary
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected dictionary variable record-type code.");
            }
        }

        /// <summary>
        /// Consumes the DictionaryVariables section tag by tag until TryMatchString stops the loop.
        /// </summary>
        private void ReadVariableEntries(ObjectBuilder dictionaryBuilder, DxfDictionaryVariable dictionary)
        {
            ExpectString("DictionaryVariables");
            AdvanceToken();
            while (!TryMatchString("DictionaryVariables"))
            {
                if (!ReadVariableEntry(dictionaryBuilder, dictionary))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Code 1 sets the variable's text and code 280 is stepped over. A repeated code 1 tag
        /// replaces the earlier value instead of being appended, unlike the field code and value
        /// string of a field.
        /// </summary>
        private bool ReadVariableEntry(ObjectBuilder dictionaryBuilder, DxfDictionaryVariable dictionary)
        {
            switch (tagReader.GroupCode)
            {
                case 1:
                    dictionary.Value = (string)tagReader.Value;
                    break;
                case 280:
                    // Code 280 is read past without being stored.
                    break;
                default:
                    return dictionary.TryReadCommonGroup(this, dictionaryBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a field object under the AcDbField subclass. The FieldBuilder collects child value
        /// builders and the handles of field objects and child fields, which are resolved later.
        /// </summary>
        private void ReadField(DxfField field)
        {
            FieldBuilder fieldBuilder = new FieldBuilder(field);
            documentBuilder.EntityBuilders.Add(fieldBuilder);
            field.AllocateExtensionData(this, fieldBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "AcDbField")
                        ReadFieldEntries(fieldBuilder, field);
                    else
                        // Not part of field
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected field record-type code.");
            }
        }

        /// <summary>
        /// Runs through the AcDbField section and skips, one tag at a time, any tag ReadFieldEntry
        /// does not use.
        /// </summary>
        private void ReadFieldEntries(FieldBuilder fieldBuilder, DxfField field)
        {
            ExpectString("AcDbField");
            AdvanceToken();
            while (!TryMatchString("AcDbField"))
            {
                if (!ReadFieldEntry(fieldBuilder, field))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Maps one tag of a field body onto the DxfField. Split strings are joined with +=, and C#
        /// treats a null string as empty there, so tags 2 "abc" and 3 "def" give a FieldCode of
        /// "abcdef" even when FieldCode starts unset. Single-value codes such as 1 and 4 simply
        /// overwrite, so the last such tag wins.
        /// </summary>
        private bool ReadFieldEntry(FieldBuilder fieldBuilder, DxfField field)
        {
            switch (tagReader.GroupCode)
            {
                case 1:
                    field.EvaluatorId = (string)tagReader.Value;
                    break;
                case 2:
                case 3:
                    // The field code may be split across several 2 and 3 tags, and the parts are
                    // appended in file order. The same applies to ValueString with the 9 and 301
                    // tags below.
                    field.FieldCode += (string)tagReader.Value;
                    break;
                case 4:
                    field.FormatString = (string)tagReader.Value;
                    break;
                case 6:
                case 7:
                    {
                        string key = (string)tagReader.Value;
                        DxfValue value;
                        // Code 7 fills the field's own value and records its key. Code 6 adds a
                        // named value to Values, so a duplicate key depends on how Values.Add
                        // handles repeats.
                        if (tagReader.GroupCode == 7)
                        {
                            field.Key = key;
                            // The field's own value object is filled in place instead of a new one
                            // being made, so the reader relies on field.Value already existing.
                            value = field.Value;
                        }
                        else
                        {
                            value = new DxfValue();
                            field.Values.Add(key, value);
                        }
                        ValueBuilder valueBuilder = new ValueBuilder(value);
                        // Value builders are added to Children in file order, with the field's own
                        // value and any named values in the same list.
                        fieldBuilder.Children.Add(valueBuilder);
                        // ReadCellValue consumes the value's tags itself. The common
                        // ReadNextRecord after the switch then advances one more record.
                        ReadCellValue(valueBuilder);
                    }
                    break;
                case 91:
                    // This and the flag codes below are read as int and cast straight to their
                    // enums, so unnamed bit combinations are kept as they stand.
                    field.EvalutationOptionFlags = (FieldEvaluationOptionFlags)(int)tagReader.Value;
                    break;
                case 92:
                    field.FilingOptionFlags = (FilingOptionFlags)(int)tagReader.Value;
                    break;
                case 94:
                    field.FieldStateFlags = (FieldStateFlags)(int)tagReader.Value;
                    break;
                case 95:
                    field.EvaluationStatusFlags = (EvaluationStatusFlags)(int)tagReader.Value;
                    break;
                case 96:
                    // The error code is kept as a raw int, and the message under code 300 is
                    // stored separately.
                    field.EvaluationErrorCode = (int)tagReader.Value;
                    break;
                case 9:
                case 301:
                    field.ValueString += (string)tagReader.Value;
                    break;
                case 300:
                    field.EvaluationErrorMessage = (string)tagReader.Value;
                    break;
                case 331:
                    // Handles are queued and resolved after the whole file is read, because the
                    // referenced objects may come later.
                    fieldBuilder.AddFieldObjectHandle((ulong)tagReader.Value);
                    break;
                case 360:
                    // Child field handles under code 360 are queued apart from the object handles
                    // under code 331, so the builder can resolve the two kinds separately.
                    fieldBuilder.AddChildFieldHandle((ulong)tagReader.Value);
                    break;
                case 90:
                case 93:
                case 97:
                case 98:
                    // These codes are read past without being stored.
                    break;
                default:
                    // Unknown codes fall back to the field's common group reader, and its result
                    // decides whether the caller skips the tag.
                    return field.TryReadCommonGroup(this, fieldBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a field list that may hold two subclass sections. Handles come only from
        /// AcDbFieldList. A DxfFieldList section is run through to its end so the outer loop
        /// resumes on the next marker.
        /// </summary>
        private void ReadFieldList(DxfFieldList fieldList)
        {
            FieldListBuilder fieldListBuilder = new FieldListBuilder(fieldList);
            documentBuilder.EntityBuilders.Add(fieldListBuilder);
            fieldList.AllocateExtensionData(this, fieldListBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    string classType = (string)tagReader.Value;
                    if (classType == "AcDbFieldList")
                    {
                        ReadFieldListEntries(fieldListBuilder, fieldList);
                    }
                    else if (classType == "DxfFieldList")
                    {
                        // The "DxfFieldList" subclass is consumed but its contents are discarded.
                        SkipFieldListEntries(fieldListBuilder, fieldList);
                    }
                    else
                    {
                        AdvanceToken();
                    }
                }
                else
                    throw new DxfException("Expected field list record-type code.");
            }
        }

        /// <summary>
        /// A list with three 330 tags yields three handles in file order, whatever other tags come
        /// between them.
        /// </summary>
        private void ReadFieldListEntries(FieldListBuilder fieldListBuilder, DxfFieldList fieldList)
        {
            ExpectString("AcDbFieldList");
            AdvanceToken();
            while (!TryMatchString("AcDbFieldList"))
            {
                if (tagReader.GroupCode == 330)
                {
                    // Only 330 handles are kept. Every other code in the list is read past.
                    fieldListBuilder.FieldHandles.Add((ulong)tagReader.Value);
                }
                AdvanceToken();
            }
        }

        /// <summary>
        /// Steps over every tag of the DxfFieldList section without storing any of it. Neither the
        /// builder nor the field list is changed here.
        /// </summary>
        private void SkipFieldListEntries(FieldListBuilder fieldListBuilder, DxfFieldList fieldList)
        {
            ExpectString("DxfFieldList");
            AdvanceToken();
            while (!TryMatchString("DxfFieldList"))
            {
                // Ignore
                AdvanceToken();
            }
        }

        /// <summary>
        /// Reads a multiline style under the AcDbMlineStyle subclass with a generic ObjectBuilder.
        /// Elements and their colours are built while reading, and element line types are saved by
        /// name for later binding.
        /// </summary>
        private void ReadMLineStyle(DxfMLineStyle mlineStyle)
        {
            ObjectBuilder mlineStyleBuilder = new ObjectBuilder(mlineStyle);
            documentBuilder.EntityBuilders.Add(mlineStyleBuilder);
            mlineStyle.AllocateExtensionData(this, mlineStyleBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "AcDbMlineStyle")
                        ReadMLineStyleElements(mlineStyleBuilder, mlineStyle);
                    else
                        // Not part of dictionary
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected dictionary variable record-type code.");
            }
        }

        /// <summary>
        /// The last element starts null and is shared by reference across tags. Style-level tags
        /// therefore come before the first 49 tag, and element tags after the 49 tag that opens
        /// their element.
        /// </summary>
        private void ReadMLineStyleElements(ObjectBuilder dictionaryBuilder, DxfMLineStyle mlineStyle)
        {
            ExpectString("AcDbMlineStyle");
            AdvanceToken();
            DxfMLineStyle.Element lastElement = null;
            while (!TryMatchString("AcDbMlineStyle"))
            {
                if (!ReadMLineStyleElement(dictionaryBuilder, mlineStyle, ref lastElement))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Handles one multiline style tag. Element order in Elements follows the order of the 49
        /// tags in the file.
        /// </summary>
        private bool ReadMLineStyleElement(ObjectBuilder dictionaryBuilder, DxfMLineStyle mlineStyle, ref DxfMLineStyle.Element lastElement)
        {
            switch (tagReader.GroupCode)
            {
                case 2:
                    mlineStyle.Name = (string)tagReader.Value;
                    break;
                case 70:
                    // This code reads the value through ShortValue, while the other cases here
                    // cast Value. The result is cast straight to the flags enum.
                    mlineStyle.Flags = (MLineStyleFlags)tagReader.ShortValue;
                    break;
                case 3:
                    mlineStyle.Description = (string)tagReader.Value;
                    break;
                case 62:
                    // A 62 tag before any 49 tag sets the style's fill colour. After a 49 tag it
                    // colours the most recent element, so the order of the tags decides which one
                    // it sets.
                    short colorIndex = (short)tagReader.Value;
                    if (lastElement == null)
                    {
                        mlineStyle.FillColor = Color.CreateFromColorIndex(colorIndex);
                    }
                    else
                    {
                        lastElement.Color = Color.CreateFromColorIndex(colorIndex);
                    }
                    break;
                case 51:
                    // The file stores degrees and the model uses radians. The factor is pi/180, so
                    // 90 becomes about 1.5708.
                    mlineStyle.StartAngle = (double)tagReader.Value * DegreesToRadians;
                    break;
                case 52:
                    // The end angle is converted the same way as the start angle, so 270 becomes
                    // about 4.7124 radians.
                    mlineStyle.EndAngle = (double)tagReader.Value * DegreesToRadians;
                    break;
                case 49:
                    // Each 49 tag starts a new element, and the tags that follow (62 and 6) apply
                    // to it.
                    lastElement = new DxfMLineStyle.Element(model);
                    mlineStyle.Elements.Add(lastElement);
                    // The offset is stored as read, with no unit conversion.
                    lastElement.Offset = (double)tagReader.Value;
                    break;
                case 6:
                    // mlineElementNames belongs to the reader, not to this style, so pairs from
                    // every multiline style in the file build up in one list until line types are
                    // bound.
                    string lineTypeName = (string)tagReader.Value;
                    // The line type is stored by name and bound to its element later, after line
                    // types are loaded. If no 49 tag came first, the element in the pair is null.
                    mlineElementNames.Add(new Pair<DxfMLineStyle.Element, string>(lastElement, lineTypeName));
                    break;
                default:
                    return mlineStyle.TryReadCommonGroup(this, dictionaryBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads an ID buffer under the IdBuffer subclass. Its handles are only collected here, and
        /// the builder resolves them later.
        /// </summary>
        private void ReadIdBuffer(DxfIdBuffer idBuffer)
        {
            IdBufferBuilder idBuilder = new IdBufferBuilder(idBuffer);
            documentBuilder.EntityBuilders.Add(idBuilder);
            idBuffer.AllocateExtensionData(this, idBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "IdBuffer")
                        ReadIdBufferEntries(idBuilder, idBuffer);
                    else
                        // Not part of table
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected ID buffer record-type code.");
            }
        }

        /// <summary>
        /// Only code 330 tags are stored; every other tag in the section is stepped over. A buffer
        /// with no 330 tags leaves Handles empty.
        /// </summary>
        private void ReadIdBufferEntries(IdBufferBuilder idBuilder, DxfIdBuffer idBuffer)
        {
            ExpectString("IdBuffer");
            AdvanceToken();
            while (!TryMatchString("IdBuffer"))
            {
                if (tagReader.GroupCode == 330)
                {
                    // Handles are collected in file order and resolved after the whole file has
                    // been read.
                    idBuilder.Handles.Add((ulong)tagReader.Value);
                }
                AdvanceToken();
            }
        }

        /// <summary>
        /// Unlike the other readers, no subclass loop runs here. Any tags that come after the
        /// extension data are left for the calling code.
        /// </summary>
        private void ReadPlaceHolder(DxfPlaceHolder placeHolder)
        {
            ObjectBuilder placeHolderBuilder = new ObjectBuilder(placeHolder);
            documentBuilder.EntityBuilders.Add(placeHolderBuilder);
            // A placeholder has no body to parse. Only its builder and extension data are set up.
            placeHolder.AllocateExtensionData(this, placeHolderBuilder);
        }

        /// <summary>
        /// Reads plot settings under the AcDbPlotSettings subclass with a generic ObjectBuilder.
        /// Every value is applied directly, so nothing is queued for later resolution.
        /// </summary>
        private void ReadPlotSettings(DxfPlotSettings plotSettings)
        {
            ObjectBuilder plotSettingsBuilder = new ObjectBuilder(plotSettings);
            documentBuilder.EntityBuilders.Add(plotSettingsBuilder);
            plotSettings.AllocateExtensionData(this, plotSettingsBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "AcDbPlotSettings")
                        ReadPlotSettingsEntries(plotSettingsBuilder, plotSettings);
                    else
                        // Not part of dictionary
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected dictionary variable record-type code.");
            }
        }

        private void ReadPlotSettingsEntries(ObjectBuilder dictionaryBuilder, DxfPlotSettings plotSettings)
        {
            ExpectString("AcDbPlotSettings");
            AdvanceToken();
            while (!TryMatchString("AcDbPlotSettings"))
            {
                if (!ReadPlotSettingsEntry(dictionaryBuilder, plotSettings))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Maps one plot settings tag onto its property. Paired coordinates arrive as separate
        /// tags, such as 44 and 45 for paper width and height, and each tag updates one half. A
        /// missing tag leaves that coordinate at whatever the property held before.
        /// </summary>
        private bool ReadPlotSettingsEntry(ObjectBuilder dictionaryBuilder, DxfPlotSettings plotSettings)
        {
            switch (tagReader.GroupCode)
            {
                case 1:
                    plotSettings.PageSetupName = (string)tagReader.Value;
                    break;
                case 2:
                    plotSettings.PlotConfigurationFile = (string)tagReader.Value;
                    break;
                case 4:
                    plotSettings.PaperSizeName = (string)tagReader.Value;
                    break;
                case 6:
                    plotSettings.PlotViewName = (string)tagReader.Value;
                    break;
                case 40:
                    plotSettings.UnprintableMarginLeft = (double)tagReader.Value;
                    break;
                case 41:
                    plotSettings.UnprintableMarginBottom = (double)tagReader.Value;
                    break;
                case 42:
                    plotSettings.UnprintableMarginRight = (double)tagReader.Value;
                    break;
                case 43:
                    plotSettings.UnprintableMarginTop = (double)tagReader.Value;
                    break;
                case 44:
                    {
                        // Size2D, Point2D and Rectangle2D are copied out, changed and written
                        // back. Setting a single coordinate on the property directly would only
                        // change a temporary copy. The same pattern is used for 45 through 149.
                        Size2D plotPaperSize = plotSettings.PlotPaperSize;
                        plotPaperSize.X = (double)tagReader.Value;
                        plotSettings.PlotPaperSize = plotPaperSize;
                    }
                    break;
                case 45:
                    {
                        Size2D plotPaperSize = plotSettings.PlotPaperSize;
                        plotPaperSize.Y = (double)tagReader.Value;
                        plotSettings.PlotPaperSize = plotPaperSize;
                    }
                    break;
                case 46:
                    {
                        Point2D plotOrigin = plotSettings.PlotOrigin;
                        plotOrigin.X = (double)tagReader.Value;
                        plotSettings.PlotOrigin = plotOrigin;
                    }
                    break;
                case 47:
                    {
                        Point2D plotOrigin = plotSettings.PlotOrigin;
                        plotOrigin.Y = (double)tagReader.Value;
                        plotSettings.PlotOrigin = plotOrigin;
                    }
                    break;
                case 48:
                    {
                        Rectangle2D plotWindowArea = plotSettings.PlotWindowArea;
                        plotWindowArea.X1 = (double)tagReader.Value;
                        // The window corners come from four codes: 48 and 49 for the first corner,
                        // 140 and 141 for the second. They can arrive in any order, because each
                        // one rewrites the whole rectangle with only one value changed.
                        plotSettings.PlotWindowArea = plotWindowArea;
                    }
                    break;
                case 49:
                    {
                        Rectangle2D plotWindowArea = plotSettings.PlotWindowArea;
                        plotWindowArea.Y1 = (double)tagReader.Value;
                        plotSettings.PlotWindowArea = plotWindowArea;
                    }
                    break;
                case 140:
                    {
                        Rectangle2D plotWindowArea = plotSettings.PlotWindowArea;
                        plotWindowArea.X2 = (double)tagReader.Value;
                        plotSettings.PlotWindowArea = plotWindowArea;
                    }
                    break;
                case 141:
                    {
                        Rectangle2D plotWindowArea = plotSettings.PlotWindowArea;
                        plotWindowArea.Y2 = (double)tagReader.Value;
                        plotSettings.PlotWindowArea = plotWindowArea;
                    }
                    break;
                case 142:
                    // Numerator and denominator are stored separately and no ratio is computed
                    // here. For example, 1 and 50 are kept as two values.
                    plotSettings.CustomPrintScaleNumerator = (double)tagReader.Value;
                    break;
                case 143:
                    plotSettings.CustomPrintScaleDenominator = (double)tagReader.Value;
                    break;
                case 70:
                    plotSettings.PlotLayoutFlags = (PlotLayoutFlags)(short)tagReader.Value;
                    break;
                case 72:
                    // The value is cast through ushort so the raw 16 bits are kept for the enum.
                    plotSettings.PlotPaperUnits = (PlotPaperUnits)(ushort)(short)tagReader.Value;
                    break;
                case 73:
                    // The same cast chain is used here: a stored short of -1 reaches the enum as
                    // 65535, not -1.
                    plotSettings.PlotRotation = (PlotRotation)(ushort)(short)tagReader.Value;
                    break;
                case 74:
                    plotSettings.PlotArea = (PlotArea)(ushort)(short)tagReader.Value;
                    break;
                case 7:
                    plotSettings.CurrentStyleSheet = (string)tagReader.Value;
                    break;
                case 75:
                    // The scale type is stored as its raw short, without being mapped to an enum.
                    plotSettings.StandardScaleType = (short)tagReader.Value;
                    break;
                case 76:
                    plotSettings.ShadePlotMode = (ShadePlotMode)(short)tagReader.Value;
                    break;
                case 77:
                    plotSettings.ShadePlotResolution = (ShadePlotResolution)(ushort)(short)tagReader.Value;
                    break;
                case 78:
                    // The custom DPI is stored as read, and no check is made against the
                    // resolution mode set by code 77.
                    plotSettings.ShadePlotCustomDpi = (short)tagReader.Value;
                    break;
                case 147:
                    plotSettings.StandardScaleFactor = (double)tagReader.Value;
                    break;
                case 148:
                    {
                        Point2D paperImageOrigin = plotSettings.PaperImageOrigin;
                        paperImageOrigin.X = (double)tagReader.Value;
                        plotSettings.PaperImageOrigin = paperImageOrigin;
                    }
                    break;
                case 149:
                    {
                        Point2D paperImageOrigin = plotSettings.PaperImageOrigin;
                        paperImageOrigin.Y = (double)tagReader.Value;
                        plotSettings.PaperImageOrigin = paperImageOrigin;
                    }
                    break;
                default:
                    return plotSettings.TryReadCommonGroup(this, dictionaryBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a table style under the AcDbTableStyle subclass. Style-wide values are set on the
        /// style, and cell-level tags are grouped into successive cell style overrides through the
        /// TableStyleBuilder.
        /// </summary>
        private void ReadTableStyle(DxfTableStyle tableStyle)
        {
            TableStyleBuilder tableStyleBuilder = new TableStyleBuilder(tableStyle);
            documentBuilder.EntityBuilders.Add(tableStyleBuilder);
            tableStyle.AllocateExtensionData(this, tableStyleBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "AcDbTableStyle")
                        ReadTableStyleEntries(tableStyleBuilder);
                    else
                        // Not part of dictionary
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected dictionary variable record-type code.");
            }
        }

        /// <summary>
        /// The list of codes seen lives for one subclass section, and PrepareTableStyleOverride
        /// uses it to find where one cell style override ends and the next begins.
        /// </summary>
        private void ReadTableStyleEntries(TableStyleBuilder tableStyleBuilder)
        {
            ExpectString("AcDbTableStyle");
            AdvanceToken();
            List<int> recordTypesToTest = new List<int>();
            while (!TryMatchString("AcDbTableStyle"))
            {
                if (!ReadTableStyleEntry(tableStyleBuilder, recordTypesToTest))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Style-wide codes (3, 70, 71, 40, 41, 280, 281) are set directly. Every cell-level code
        /// first calls PrepareTableStyleOverride, then applies its value, then records its code.
        /// This order matters: the repeat check and the clearing happen before the current code is
        /// added, so the code is counted toward the override it has just started.
        /// </summary>
        private bool ReadTableStyleEntry(TableStyleBuilder tableStyleBuilder, List<int> recordTypesToTest)
        {
            DxfTableStyle tableStyle = tableStyleBuilder.Style;
            switch (tagReader.GroupCode)
            {
                case 3:
                    tableStyle.Description = (string)tagReader.Value;
                    break;
                case 70:
                    tableStyle.FlowDirection = (TableFlowDirection)(short)tagReader.Value;
                    break;
                case 71:
                    // The short is cast through ushort, so a stored -1 becomes 65535 in Flags.
                    tableStyle.Flags = (ushort)(short)tagReader.Value;
                    break;
                case 40:
                    tableStyle.HorizontalCellMargin = (double)tagReader.Value;
                    break;
                case 41:
                    tableStyle.VerticalCellMargin = (double)tagReader.Value;
                    break;
                case 280:
                    // The title and header suppression bytes are read as bool through ByteToBool
                    // instead of a direct cast.
                    tableStyle.SuppressTitle = ByteToBool((byte)tagReader.Value);
                    break;
                case 281:
                    tableStyle.SuppressHeaderRow = ByteToBool((byte)tagReader.Value);
                    break;
                case 7:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    string textStyleName = (string)tagReader.Value;
                    // The text style is looked up by name in the model. This relies on text styles
                    // having been read before the objects section.
                    tableStyleBuilder.CellStyle.SetTextStyle(model.TextStyles[textStyleName]);
                    // The code is added after the value is applied, so a second text style tag
                    // later in the same override starts a new one.
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 140:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.SetTextHeight((double)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 170:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.SetAlignment((CellAlignment)(short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 62:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    // The indexed colour is turned into a colour through
                    // DxfIndexedColorSet.GetColor, and the background colour under code 63 uses
                    // the same lookup.
                    tableStyleBuilder.CellStyle.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 63:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.SetBackColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 283:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    // Whether the background colour is enabled is a separate flag from the colour
                    // under code 63, and each tag counts as its own code for repeat detection.
                    tableStyleBuilder.CellStyle.IsBackColorEnabled = ByteToBool((byte)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 90:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    // The data and unit type go to the current cell style builder rather than to
                    // the cell style itself.
                    tableStyleBuilder.CurrentCellStyleBuilder.DataType = (ValueDataType)(int)tagReader.Value;
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 91:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CurrentCellStyleBuilder.UnitType = (ValueUnitType)(int)tagReader.Value;
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                // Border codes follow one side order in each group: 274 to 279 set line weight,
                // 284 to 289 visibility and 64 to 69 colour, for top, inside horizontal, bottom,
                // left, inside vertical and right in that order.
                case 274:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderTop.SetLineWeight((short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 275:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderInsideHorizontal.SetLineWeight((short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 276:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderBottom.SetLineWeight((short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 277:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderLeft.SetLineWeight((short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 278:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderInsideVertical.SetLineWeight((short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 279:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderRight.SetLineWeight((short)tagReader.Value);
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 284:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderTop.SetVisible(ByteToBool((byte)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 285:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderInsideHorizontal.SetVisible(ByteToBool((byte)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 286:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderBottom.SetVisible(ByteToBool((byte)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 287:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderLeft.SetVisible(ByteToBool((byte)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 288:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderInsideVertical.SetVisible(ByteToBool((byte)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 289:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderRight.SetVisible(ByteToBool((byte)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 64:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderTop.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 65:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderInsideHorizontal.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 66:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderBottom.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 67:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderLeft.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 68:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderInsideVertical.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                case 69:
                    PrepareTableStyleOverride(tableStyleBuilder, recordTypesToTest);
                    tableStyleBuilder.CellStyle.BorderRight.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    recordTypesToTest.Add(tagReader.GroupCode);
                    break;
                default:
                    // Style-wide codes that are not matched here go to the table style's common
                    // group reader. Those tags never call PrepareTableStyleOverride, so they never
                    // split an override.
                    return tableStyle.TryReadCommonGroup(this, tableStyleBuilder);
            }
            AdvanceToken();
            return true;
        }

        private void PrepareTableStyleOverride(TableStyleBuilder tableStyleBuilder, List<int> recordTypesToTest)
        {
            // Starts a new cell style override when none exists yet or when a group code repeats
            // within the current one. For example, the sequence 7, 140, 62, 7 yields two
            // overrides, because the second 7 closes the first. The list of codes seen is cleared
            // each time, so repeats are only counted within one override.
            if (tableStyleBuilder.CellStyle == null || recordTypesToTest.Contains(tagReader.GroupCode))
            {
                recordTypesToTest.Clear();
                // Every caller uses CellStyle right after this method returns, so after
                // BeginCellStyle the builder's CellStyle must not be null.
                tableStyleBuilder.BeginCellStyle();
            }
        }

        /// <summary>
        /// Reads a cell style map under the AcDbCellStyleMap subclass. Its builder is kept both as
        /// an entity builder and in CellStyleBuilders, keyed by the map object.
        /// </summary>
        private void ReadCellStyleMap(DxfCellStyleMap cellStyleMap)
        {
            CellStyleMapBuilder cellStyleMapBuilder = new CellStyleMapBuilder(cellStyleMap);
            documentBuilder.EntityBuilders.Add(cellStyleMapBuilder);
            // The map is also registered by object so that its builder can be found again later.
            documentBuilder.CellStyleBuilders.Add(cellStyleMap, cellStyleMapBuilder);
            cellStyleMap.AllocateExtensionData(this, cellStyleMapBuilder);
            while (tagReader.GroupCode != 0)
            {
                if (tagReader.GroupCode == 100)
                {
                    if ((string)tagReader.Value == "AcDbCellStyleMap")
                        ReadCellStyleMapEntries(cellStyleMapBuilder);
                    else
                        // Not part of dictionary
                        AdvanceToken();
                }
                else
                    throw new DxfException("Expected dictionary variable record-type code.");
            }
        }

        /// <summary>
        /// Runs through the map section. Each code 300 tag inside starts a nested cell style, which
        /// reads its own tags.
        /// </summary>
        private void ReadCellStyleMapEntries(CellStyleMapBuilder cellStyleMapbuilder)
        {
            ExpectString("AcDbCellStyleMap");
            AdvanceToken();
            while (!TryMatchString("AcDbCellStyleMap"))
            {
                if (!ReadCellStyleMapEntry(cellStyleMapbuilder))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Code 90 sets the map position, and each code 300 adds a new cell style in file order.
        /// The value of the 300 tag is not checked. Other codes go to the common group reader of
        /// the object the builder handles.
        /// </summary>
        private bool ReadCellStyleMapEntry(CellStyleMapBuilder cellStyleMapBuilder)
        {
            switch (tagReader.GroupCode)
            {
                case 90:
                    cellStyleMapBuilder.Position = (int)tagReader.Value;
                    break;
                case 300:
                    CellStyleBuilder cellStyleBuilder = cellStyleMapBuilder.AddCellStyle();
                    // HasData is set before reading, so a style with an empty body is still marked
                    // as present.
                    cellStyleBuilder.Style.HasData = true;
                    ReadCellStyle(cellStyleBuilder);
                    // Returns without ReadNextRecord because ReadCellStyle already leaves the
                    // reader on the first tag that is not code 1.
                    return true;
                default:
                    return cellStyleMapBuilder.HandledObject.TryReadCommonGroup(this, cellStyleMapBuilder);
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Called on the code 300 tag that opened the style, which the first AdvanceToken steps
        /// past.
        /// </summary>
        private void ReadCellStyle(CellStyleBuilder cell)
        {
            AdvanceToken();
            // The style ends at the first tag whose code is not 1. "PropStart" and "BStart" open
            // nested blocks, and any other code-1 string is read past and ignored.
            while (tagReader.GroupCode == 1)
            {
                ReadCellStyleEntry(cell);
            }
        }

        /// <summary>
        /// Runs one code 1 tag of a cell style. After a PropStart or BStart block returns, the
        /// reader sits on its closing 309 tag, and the AdvanceToken below steps past it. A
        /// non-code-1 tag returns false without moving.
        /// </summary>
        private bool ReadCellStyleEntry(CellStyleBuilder cell)
        {
            if (tagReader.GroupCode == 1)
            {
                string value = (string)tagReader.Value;
                switch (value)
                {
                    case "PropStart":
                        ReadCellContentStyle(cell);
                        break;
                    case "BStart":
                        ReadCellStyle2(cell);
                        break;
                }
            }
            else
                return false;
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a "BStart" block of a cell style: its groups are those of the content style,
        /// up to the 309 tag "BEnd".
        /// </summary>
        private void ReadCellStyle2(CellStyleBuilder cell)
        {
            // This steps off the BStart tag. The loop stops on the BEnd tag without consuming it,
            // leaving it for ReadCellStyleEntry to step past.
            AdvanceToken();
            while (tagReader.GroupCode != 309 || (string)tagReader.Value != "BEnd")
            {
                if (!ReadCellContentStyleEntry(cell))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Called with the reader on the PropStart tag. It shares ReadCellContentStyleEntry with
        /// BStart blocks, so both accept the same codes.
        /// </summary>
        private void ReadCellContentStyle(CellStyleBuilder cell)
        {
            AdvanceToken();
            // Loops until a 309 tag whose value is "PropEnd". A 309 tag with any other value does
            // not end the loop and is skipped as an unknown entry. A file with no "PropEnd" reads
            // on until the tag reader stops it.
            while (tagReader.GroupCode != 309 || (string)tagReader.Value != "PropEnd")
            {
                if (!ReadCellContentStyleEntry(cell))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Handles one tag of a content style block. The keyword tags 300, 301 and 302 each open a
        /// nested block only when the next tag is the matching code 1 start marker. Otherwise false
        /// is returned while the reader is already on that next tag, so the caller skips it too.
        /// For example, 300 "Background" followed by 62 5 loses the colour tag.
        /// </summary>
        private bool ReadCellContentStyleEntry(CellStyleBuilder cell)
        {
            switch (tagReader.GroupCode)
            {
                case 90:
                    cell.Style.StyleType = (CellStyleType)(int)tagReader.Value;
                    break;
                case 170:
                    cell.Style.Flags = (short)tagReader.Value;
                    break;
                case 91:
                    cell.Style.OverrideFlags = (TableCellStylePropertyFlags)(int)tagReader.Value;
                    break;
                case 92:
                    cell.Style.MergeFlags = (TableCellStylePropertyFlags)(int)tagReader.Value;
                    break;
                case 62:
                    cell.Style.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    break;
                case 93:
                    cell.Style.SetContentLayoutFlags((TableCellContentLayoutFlags)(int)tagReader.Value);
                    break;
                case 300:
                    // A 300 tag with any other value takes the break path and is stepped over.
                    if ((string)tagReader.Value == "Background")
                    {
                        AdvanceToken();
                        if (tagReader.GroupCode == 1 && (string)tagReader.Value == "ColorStart")
                        {
                            // The content style builder is passed as a ValueFormatBuilder here, so
                            // colour and format tags fill its content format.
                            ReadCellFormat(cell);
                        }
                        else
                            return false;
                    }
                    break;
                case 171:
                    cell.Style.MarginOverrideFlags = (short)tagReader.Value;
                    break;
                case 301:
                    if ((string)tagReader.Value == "Margins")
                    {
                        AdvanceToken();
                        if (tagReader.GroupCode == 1 &&
                       (string)tagReader.Value == "MarginStart")
                        {
                            ReadCellMarginOverrides(cell);
                        }
                        else
                            return false;
                    }
                    break;
                case 95:
                    // The border flags go on the builder, not on the style.
                    cell.BorderFlags = (int)tagReader.Value;
                    break;
                case 302:
                    if ((string)tagReader.Value == "DataType")
                    {
                        AdvanceToken();
                        if (tagReader.GroupCode == 1 && (string)tagReader.Value == "ValueTypeStart")
                        {
                            // The "DataType" block feeds ReadCellBorder, which fills the next
                            // border from cell.GetBorder. Each such block therefore consumes one
                            // border.
                            ReadCellBorder(cell);
                        }
                        else
                            return false;
                    }
                    break;
                // Code 94 is read past without being stored.
                case 94:
                    break;
                default:
                    // Unlike the top-level entry readers, there is no common group fallback inside
                    // these blocks, so each unknown tag is skipped one at a time.
                    return false;
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Called with the reader on the ColorStart tag. The loop stops on ColorEnd, which
        /// ReadCellContentStyleEntry then steps past.
        /// </summary>
        private void ReadCellFormat(ValueFormatBuilder cell)
        {
            AdvanceToken();
            while (tagReader.GroupCode != 309 || (string)tagReader.Value != "ColorEnd")
            {
                if (!ReadCellFormatEntry(cell))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Data type, unit type and format string go on the builder itself, while rotation, scale,
        /// alignment, colour, text style and height go on its ContentFormat.
        /// </summary>
        private bool ReadCellFormatEntry(ValueFormatBuilder cell)
        {
            switch (tagReader.GroupCode)
            {
                case 90:
                    cell.ContentFormat.PropertyOverrideFlags = (TableCellStylePropertyFlags)(int)tagReader.Value;
                    break;
                case 91:
                    cell.ContentFormat.PropertyFlags = (TableCellStylePropertyFlags)(int)tagReader.Value;
                    break;
                case 92:
                    cell.DataType = (ValueDataType)(int)tagReader.Value;
                    break;
                case 93:
                    cell.UnitType = (ValueUnitType)(int)tagReader.Value;
                    break;
                case 300:
                    cell.FormatString = (string)tagReader.Value;
                    break;
                case 40:
                    cell.ContentFormat.SetRotation((double)tagReader.Value);
                    break;
                case 140:
                    cell.ContentFormat.SetBlockScale((double)tagReader.Value);
                    break;
                case 94:
                    // The tag carries an int that is narrowed to short before the enum cast, and
                    // in an unchecked context that wraps, so 65537 becomes 1.
                    cell.ContentFormat.SetAlignment((CellAlignment)(short)(int)tagReader.Value);
                    break;
                case 62:
                    cell.ContentFormat.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    break;
                case 340:
                    ulong value = (ulong)tagReader.Value;
                    // The text style is resolved by handle straight away, which assumes text
                    // styles are already registered.
                    DxfTextStyle textStyle = documentBuilder.GetHandledObject<DxfTextStyle>(value);
                    cell.ContentFormat.SetTextStyle(textStyle);
                    break;
                case 144:
                    cell.ContentFormat.SetTextHeight((double)tagReader.Value);
                    break;
                default:
                    return false;
            }
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads a MarginStart block, ending on the MarginEnd tag, which the caller steps past.
        /// </summary>
        private void ReadCellMarginOverrides(CellStyleBuilder cell)
        {
            // The flag is set before any margin tags are read, so an empty margin block still
            // counts as an override.
            cell.Style.HasMarginOverrides = true;
            AdvanceToken();
            while (tagReader.GroupCode != 309 || (string)tagReader.Value != "MarginEnd")
            {
                if (!ReadCellMarginEntry(cell))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Only code 40 is taken. Any other tag inside the margin block is skipped and does not use
        /// up a margin position.
        /// </summary>
        private bool ReadCellMarginEntry(CellStyleBuilder cell)
        {
            if (tagReader.GroupCode == 40)
            {
                // Each 40 tag is passed on to the builder in the order the tags are read. Which
                // margin a value lands on depends only on its position in the block.
                cell.ApplyNextValue((double)tagReader.Value);
            }
            else
                return false;
            AdvanceToken();
            return true;
        }

        /// <summary>
        /// Reads one ValueTypeStart block into the border returned by GetBorder. The loop stops on
        /// ValueTypeEnd, which ReadCellContentStyleEntry then steps past.
        /// </summary>
        private void ReadCellBorder(CellStyleBuilder cell)
        {
            DxfTableBorder tableBorder = cell.GetBorder();
            // HasData is set before reading, so an empty "ValueTypeStart" block still marks the
            // border as present.
            tableBorder.HasData = true;
            AdvanceToken();
            while (tagReader.GroupCode != 309 || (string)tagReader.Value != "ValueTypeEnd")
            {
                if (!ReadCellBorderEntry(tableBorder))
                {
                    AdvanceToken();
                }
            }
        }

        /// <summary>
        /// Maps one border tag. The int-carrying codes 91 and 92 are narrowed to short before use,
        /// and any unknown code returns false so the caller skips it.
        /// </summary>
        private bool ReadCellBorderEntry(DxfTableBorder border)
        {
            switch (tagReader.GroupCode)
            {
                case 90:
                    border.PropertyOverrideFlags = (TableBorderPropertyFlags)(int)tagReader.Value;
                    break;
                case 91:
                    border.SetBorderType((BorderType)(short)(int)tagReader.Value);
                    break;
                case 62:
                    border.SetColor(DxfIndexedColorSet.GetColor((short)tagReader.Value));
                    break;
                case 92:
                    // The line weight arrives as int and is narrowed to short; values outside the
                    // short range wrap.
                    border.SetLineWeight((short)(int)tagReader.Value);
                    break;
                case 340:
                    ulong handle = (ulong)tagReader.Value;
                    // The line type is resolved by handle straight away, which assumes line types
                    // are already registered.
                    DxfLineType lt = documentBuilder.GetHandledObject<DxfLineType>(handle);
                    border.SetLineType(lt);
                    break;
                case 93:
                    // A value of 0 makes the border visible, so a nonzero value hides it. This is
                    // the inverse of the 284–289 table style flags, which go through
                    // ConvertToBool.
                    border.SetVisible((int)tagReader.Value == 0);
                    break;
                case 40:
                    // The double line spacing is stored as read, and no check is made that the
                    // border type set by code 91 is a double line.
                    border.SetDoubleLineSpacing((double)tagReader.Value);
                    break;
                default:
                    return false;
            }
            AdvanceToken();
            return true;
        }
        #endregion Private Methods
    }
}
