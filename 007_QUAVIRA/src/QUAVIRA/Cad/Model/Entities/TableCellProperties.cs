/*
 * Holds the state of one cell in a table row: spans, margin, value, a block or field shown in the
 * cell, attributes, and nullable overrides for text style, height, alignment, colors and the four
 * borders. The Get methods resolve each override against a DxfTableCellStyle and use the cell's
 * own value when it is set. Table and ColumnIndex are read through the owning row, which SetRow
 * assigns. Clone2 builds a copy through CopyFrom, which carries blocks, fields and text styles
 * across models according to the CloneContext.
 */
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Entities
{
  /// <summary>
  /// The properties of a single cell of a table row.
  /// </summary>
  internal class TableCellProperties {
    private CellKind source;
    private bool isEnabled = true;
    private int columnSpan = 1;
    private int rowSpan = 1;
    private double margin;
    /// <summary>
    /// Starts as an empty value, but CopyFrom can set it to null when the source has none, so
    /// ToString, HasUnresolvedContent and GetMissingFlags check for null.
    /// </summary>
    private DxfValue cellValue = new DxfValue();
    private DxfObjectReference contentReference = DxfObjectReference.Null;
    private double scale = 1d;
    /// <summary>
    /// Null until first read through Attributes, so a cell without attributes allocates no
    /// collection.
    /// </summary>
    private DxfTableAttributeCollection attributes;
    private DxfObjectReference textStyleReference = DxfObjectReference.Null;
    /// <summary>
    /// A null override means the matching cell style value applies; see the Get methods below.
    /// </summary>
    private double? textHeight;
    private CellAlignment? alignment;
    private Color? contentColor;
    private Color? backgroundColor;
    private bool? hasBackgroundFill;
    /// <summary>
    /// Each border starts with its own instance so that CopyFrom can copy into it in place instead
    /// of sharing the source's object.
    /// </summary>
    private DxfTableBorderOverrides topBorder = new DxfTableBorderOverrides();
    private DxfTableBorderOverrides rightBorder = new DxfTableBorderOverrides();
    private DxfTableBorderOverrides bottomBorder = new DxfTableBorderOverrides();
    private DxfTableBorderOverrides leftBorder = new DxfTableBorderOverrides();
    private int overrideFlags;
    /// <summary>
    /// Set only through SetRow, and null on a fresh or cloned instance until then.
    /// </summary>
    private TableRow row;

    /// <summary>
    /// Constructor.
    /// </summary>
    public TableCellProperties() { }

    public CellKind Source {
      get { return source; }
      set { source = value; }
    }

    public bool IsEnabled {
      get { return isEnabled; }
      set { isEnabled = value; }
    }

    public int ColumnSpan {
      get { return columnSpan; }
      set { columnSpan = value; }
    }

    public int RowSpan {
      get { return rowSpan; }
      set { rowSpan = value; }
    }

    public double Margin {
      get { return margin; }
      set { margin = value; }
    }

    public DxfValue Value {
      get { return cellValue; }
    }

    /// <summary>
    /// The block or field shown in the cell.
    /// </summary>
    public DxfHandledObject ContentReference {
      get { return (DxfHandledObject)contentReference.Value; }
      set {
        // Only null, a DxfBlock or a DxfField is accepted; anything else throws before the stored
        // reference changes.
        if (value != null && !(value is DxfBlock) && !(value is DxfField)) {
          throw new ArgumentException(StringLookup.GetString(48914));
        }
        contentReference = DxfObjectReference.GetReference(value);
      }
    }

    public double Scale {
      get { return scale; }
      set { scale = value; }
    }

    public DxfTableAttributeCollection Attributes {
      get {
        // Created on first access, so reading this property on an empty cell allocates a
        // collection; HasAttributes avoids that.
        if (attributes == null) {
          attributes = new DxfTableAttributeCollection();
        }
        return attributes;
      }
      set { attributes = value; }
    }

    public DxfTextStyle TextStyle {
      get { return (DxfTextStyle)textStyleReference.Value; }
      set { textStyleReference = DxfObjectReference.GetReference(value); }
    }

    public double? TextHeight {
      get { return textHeight; }
      set { textHeight = value; }
    }

    public CellAlignment? Alignment {
      get { return alignment; }
      set { alignment = value; }
    }

    public Color? ContentColor {
      get { return contentColor; }
      set { contentColor = value; }
    }

    public Color? BackgroundColor {
      get { return backgroundColor; }
      set { backgroundColor = value; }
    }

    public bool? HasBackgroundFill {
      get { return hasBackgroundFill; }
      set { hasBackgroundFill = value; }
    }

    public DxfTableBorderOverrides TopBorder {
      get { return topBorder; }
      set { topBorder = value; }
    }

    public DxfTableBorderOverrides RightBorder {
      get { return rightBorder; }
      set { rightBorder = value; }
    }

    public DxfTableBorderOverrides BottomBorder {
      get { return bottomBorder; }
      set { bottomBorder = value; }
    }

    public DxfTableBorderOverrides LeftBorder {
      get { return leftBorder; }
      set { leftBorder = value; }
    }

    public int OverrideFlags {
      get { return overrideFlags; }
      set { overrideFlags = value; }
    }

    /// <summary>
    /// Reads through the owning row, so SetRow must have been called first.
    /// </summary>
    public TableEntity Table {
      get { return row.Table; }
    }

    public TableRow Row {
      get { return row; }
    }

    public int ColumnIndex {
      // The position of this object within the row's cell list is its column index.
      get { return row.Cells.IndexOf(this); }
    }

    /// <summary>
    /// Returns the text height, falling back to the cell style.
    /// </summary>
    public double GetTextHeight(DxfTableCellStyle cellStyle) {
      // Example: with textHeight null and a style height of 0.18, the style's 0.18 is returned;
      // with textHeight 0.25, the override wins.
      if (!textHeight.HasValue) {
        return cellStyle.TextHeight;
      }
      return textHeight.Value;
    }

    /// <summary>
    /// Returns the text style, falling back to the cell style.
    /// </summary>
    public DxfTextStyle GetTextStyle(DxfTableCellStyle cellStyle) {
      // Unlike the other fallbacks, this tests the resolved object, so a reference that resolves
      // to nothing also falls back to the style.
      if (TextStyle != null) {
        return TextStyle;
      }
      return cellStyle.TextStyle;
    }

    /// <summary>
    /// Returns the content color, falling back to the cell style.
    /// </summary>
    public Color GetContentColor(DxfTableCellStyle cellStyle) {
      if (!contentColor.HasValue) {
        return cellStyle.ContentColor;
      }
      return contentColor.Value;
    }

    /// <summary>
    /// Returns the alignment, falling back to the cell style.
    /// </summary>
    public CellAlignment GetAlignment(DxfTableCellStyle cellStyle) {
      if (!Alignment.HasValue) {
        return cellStyle.CellAlignment;
      }
      return Alignment.Value;
    }

    public override string ToString() {
      if (cellValue != null) {
        return cellValue.ToString();
      }
      // Reached only when CopyFrom has cleared the value.
      return StringLookup.GetString(45188);
    }

    internal bool HasAttributes {
      get {
        // Checks the field directly so the lazy Attributes getter does not create an empty
        // collection.
        if (attributes == null) {
          return false;
        }
        return attributes.Count > 0;
      }
    }

    internal void SetRow(TableRow row) {
      this.row = row;
    }

    internal TableCellProperties Clone2(CloneContext context) {
      // The clone has no row; the caller must attach it with SetRow before using Table or
      // ColumnIndex.
      TableCellProperties clone = new TableCellProperties();
      clone.CopyFrom(this, context);
      return clone;
    }

    internal bool HasUnresolvedContent(bool checkContent) {
      // True only when a value object exists, checkContent is false and no block or field is
      // attached; passing true always yields false.
      return cellValue != null && (!checkContent && ContentReference == null);
    }

    internal int GetMissingFlags(bool useValue) {
      int result = 0;
      // Bit 1 marks a missing value: no value object, a value whose format data type is None, or
      // useValue false. Bit 4 marks that no block or field is attached. Example: useValue true,
      // data type None and no content reference give 1 | 4 = 5.
      if (cellValue == null || cellValue.Format.DataType == ValueDataType.None || !useValue) {
        result |= 1;
      }
      if (ContentReference == null) {
        result |= 4;
      }
      return result;
    }

    internal DxfTableBorderOverrides GetBorderOverrides(int border) {
      // Indexes 0 to 3 select top, right, bottom and left; any other index throws
      // ArgumentOutOfRangeException.
      switch (border) {
        case 0:
          return topBorder;
        case 1:
          return rightBorder;
        case 2:
          return bottomBorder;
        case 3:
          return leftBorder;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    internal static int ApplyBorderMask(int colorIndex, short formatColorFlags, short cellColorFlags) {
      // A low bit counts as unset when it is clear in formatColorFlags or set in cellColorFlags,
      // and only bits 0 to 3 are kept. Example: formatColorFlags 14 and cellColorFlags 0 give (~14
      // | 0) & 15 = 1, so only the first mask is cleared.
      short unsetFlags = (short)((~formatColorFlags | cellColorFlags) & 15);
      if (unsetFlags != 0) {
        // Each unset bit clears its own group of bits in colorIndex; bits outside all four masks
        // pass through unchanged.
        if ((unsetFlags & 1) != 0) {
          colorIndex &= ~0x4440;
        }
        if ((unsetFlags & 2) != 0) {
          colorIndex &= ~0x8880;
        }
        if ((unsetFlags & 4) != 0) {
          colorIndex &= ~0x11100;
        }
        if ((unsetFlags & 8) != 0) {
          colorIndex &= ~0x22200;
        }
      }
      return colorIndex;
    }

    private void CopyFrom(TableCellProperties other, CloneContext context) {
      source = other.source;
      isEnabled = other.isEnabled;
      columnSpan = other.columnSpan;
      rowSpan = other.rowSpan;
      margin = other.margin;
      // The value is cloned, not shared, so later edits to either cell do not affect the other.
      if (other.cellValue == null) {
        cellValue = null;
      } else {
        cellValue = other.cellValue.Clone(context);
      }
      if (other.ContentReference != null) {
        // Within one model the block or field object is shared as is; across models it must be
        // found or created in the target.
        if (context.SourceModel == context.TargetModel) {
          ContentReference = other.ContentReference;
        } else {
          DxfBlock block = other.ContentReference as DxfBlock;
          if (block != null) {
            DxfBlock targetBlock;
            // Blocks are matched by name in the target model. If none matches, CloneMissing clones
            // the block and adds it unless CloneExact is set, FailOnMissing throws, and any other
            // resolution type leaves targetBlock null, so the copy has no content.
            if (!context.TargetModel.Blocks.TryGetValue(block.Name, out targetBlock)) {
              if (context.ReferenceResolutionType == ReferenceResolutionType.CloneMissing) {
                targetBlock = (DxfBlock)other.ContentReference.Clone(context);
                if (!context.CloneExact) {
                  context.TargetModel.Blocks.Add(targetBlock);
                }
              } else if (context.ReferenceResolutionType == ReferenceResolutionType.FailOnMissing) {
                throw new DxfException(StringLookup.GetString(45199) + block.Name + StringLookup.GetString(45154));
              }
            }
            ContentReference = targetBlock;
          } else {
            // Fields are always cloned across models. A missing target field list is copied from
            // the source's list, or created empty when the source has none, and the cloned field
            // is added unless already present.
            DxfField field = (DxfField)((DxfField)other.ContentReference).Clone(context);
            if (context.TargetModel.FieldList == null) {
              if (context.SourceModel.FieldList == null) {
                context.TargetModel.FieldList = new DxfFieldList();
              } else {
                context.TargetModel.FieldList = (DxfFieldList)context.SourceModel.FieldList.Clone(context);
              }
            }
            if (!context.TargetModel.FieldList.Fields.Contains(field)) {
              context.TargetModel.FieldList.Fields.Add(field);
            }
            ContentReference = field;
          }
        }
      }
      scale = other.scale;
      if (other.attributes != null) {
        // Attributes are appended through the Attributes getter, which creates the collection on
        // demand; a source with no collection leaves the copy's untouched.
        foreach (DxfTableAttribute attribute in other.attributes) {
          Attributes.Add(attribute.Clone(context));
        }
      }
      if (other.TextStyle != null) {
        if (context.SourceModel == context.TargetModel) {
          TextStyle = other.TextStyle;
        } else {
          DxfTextStyle targetTextStyle;
          // Text styles are looked up by name in the target. A missing one is cloned under
          // CloneMissing and added unless CloneExact is set; any other resolution type throws.
          if (context.TargetModel.TextStyles.TryGetValue(other.TextStyle.Name, out targetTextStyle)) {
            TextStyle = targetTextStyle;
          } else if (context.ReferenceResolutionType == ReferenceResolutionType.CloneMissing) {
            TextStyle = (DxfTextStyle)other.TextStyle.Clone(context);
            if (!context.CloneExact) {
              context.TargetModel.TextStyles.Add(TextStyle);
            }
          } else {
            throw new DxfException(StringLookup.GetString(45124) + other.TextStyle.Name + StringLookup.GetString(45154));
          }
        }
      }
      textHeight = other.textHeight;
      alignment = other.alignment;
      contentColor = other.contentColor;
      backgroundColor = other.backgroundColor;
      hasBackgroundFill = other.hasBackgroundFill;
      topBorder.CopyFrom(other.topBorder, context);
      rightBorder.CopyFrom(other.rightBorder, context);
      bottomBorder.CopyFrom(other.bottomBorder, context);
      leftBorder.CopyFrom(other.leftBorder, context);
      overrideFlags = other.overrideFlags;
    }
  }
}
