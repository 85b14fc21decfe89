/*
 * Holds nullable style overrides for a table cell: text style, height, alignment, colors,
 * background fill, a value format and four sets of border overrides. CopyFrom fills this instance
 * from another during cloning. It resolves the text style through CloneResolver for the target
 * context and copies the format and borders so the two instances share neither.
 */
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
  /// <summary>
  /// Style values of a table cell.
  /// </summary>
  internal class TableCellStyleValues {
    /// <summary>
    /// Stored as a reference wrapper, which the TextStyle property reads and writes.
    /// </summary>
    private DxfObjectReference textStyleReference = DxfObjectReference.Null;
    private double? textHeight;
    private CellAlignment? alignment;
    private Color? contentColor;
    private Color? backgroundColor;
    private bool? hasBackgroundFill;
    /// <summary>
    /// Unlike the borders, this starts as null, and CopyFrom keeps it null when the source's is
    /// null.
    /// </summary>
    private DxfValueFormat format;
    private DxfTableBorderOverrides topBorder = new DxfTableBorderOverrides();
    private DxfTableBorderOverrides rightBorder = new DxfTableBorderOverrides();
    private DxfTableBorderOverrides bottomBorder = new DxfTableBorderOverrides();
    private DxfTableBorderOverrides leftBorder = new DxfTableBorderOverrides();

    /// <summary>
    /// Constructor.
    /// </summary>
    public TableCellStyleValues() { }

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

    public DxfValueFormat ValueFormat {
      get { return format; }
      set { format = value; }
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

    /// <summary>
    /// The text style goes through CloneResolver so that it is mapped into the clone context; the
    /// nullable overrides are plain values and are copied directly.
    /// </summary>
    public void CopyFrom(TableCellStyleValues other, CloneContext context) {
      TextStyle = CloneResolver.ResolveTextStyle(context, other.TextStyle);
      textHeight = other.textHeight;
      alignment = other.alignment;
      contentColor = other.contentColor;
      backgroundColor = other.backgroundColor;
      hasBackgroundFill = other.hasBackgroundFill;
      // The format is cloned, not shared.
      format = other.format == null ? null : other.format.Clone();
      // Borders are copied into this instance's own border objects rather than assigned.
      topBorder.CopyFrom(other.topBorder, context);
      rightBorder.CopyFrom(other.rightBorder, context);
      bottomBorder.CopyFrom(other.bottomBorder, context);
      leftBorder.CopyFrom(other.leftBorder, context);
    }
  }
}
