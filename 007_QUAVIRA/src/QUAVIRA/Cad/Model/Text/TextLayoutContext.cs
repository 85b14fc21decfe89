using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Text {
    #region LayoutContext

    /// <summary>
    /// An instance of this class holds context information used when passing
    /// on the layout of a text from class to class. This is a private class
    /// used within this text model building code.
    /// </summary>
    internal class LayoutContext {
        /// <summary>
        /// Create an instance with the given attributes.
        /// </summary>
        /// <param name="availableWidth">Available layout area width.</param>
        /// <param name="flags">White space handling flags.</param>
        /// <param name="mtext">The MTEXT entity being laid out.</param>
        public LayoutContext(double availableWidth,
            WhiteSpaceHandlingFlags flags = WhiteSpaceHandlingFlags.IncludeAll,
            DxfMText mtext = null
        ) {
            this.availableWidth = availableWidth;
            this.mtext = mtext;
            whiteSpaceHandlingFlags = flags;
            columnIndex = 0;
        }

        /// <summary>
        /// Gets or sets the token parser used while laying out the text.
        /// </summary>
        /// <value>The token parser.</value>
        public ITokenParser Resolver {
            get { return resolver; }
            set { resolver = value; }
        }

        /// <summary>
        /// Gets the available layout width.</summary>
        /// <value>The layout width.</value>
        public double Width {
            get { return availableWidth; }
        }

        /// <summary>
        /// Gets the MTEXT entity being laid out. This can be <c>null</c> if
        /// a non-MTEXT text entity is laid out.</summary>
        /// <value>The MTEXT.</value>
        public DxfMText MText {
            get { return mtext; }
        }

        /// <summary>
        /// Gets the columns data of the MTEXT in this context.</summary>
        /// <value>The columns data.</value>
        public ColumnsData ColumnsData {
            get { return mtext == null ? null : mtext.ColumnsData; }
        }

        /// <summary>
        /// Gets or sets the index of the current column. This is an index to
        /// the <c>MTEXT.ColumnData.Columns</c> collection.</summary>
        /// <value>The index of the current column.</value>
        /// <remarks>This is the only thing that changes as the layout
        /// propagates through a MTEXT that has column data. All other
        /// properties that come from it remain the same.</remarks>
        public int ColumnIndex {
            get { return columnIndex; }
            set { columnIndex = value; }
        }

        /// <summary>
        /// Gets the actual available height for the current column.</summary>
        /// <value>The height of the available height.</value>
        public double AvailableHeight {
            get {
                // The fixed reference height applies to static columns, and to dynamic columns
                // with auto height. Only manual-height dynamic columns use each column's own
                // height, indexed by ColumnIndex. An index past the column list fails.
                if (ColumnsData != null) {
                    if (ColumnsData.ColumnType != ColumnType.DynamicColumns
                        || ColumnsData.AutoHeight) {
                        return MText.ReferenceRectangleHeight;
                    } else {
                        return ColumnsData.Columns[columnIndex].Height;
                    }
                } else {
                    // Without column data, height is unbounded.
                    return double.MaxValue;
                }
            }
        }

        /// <summary>
        /// Gets the layout width.
        /// Note that this can differ from the layout width of the text. This
        /// is due to the handling of multi columns.</summary>
        /// <value>The layout width.</value>
        public double AvailableWidth {
            get {
                if (ColumnsData != null) {
                    // With column data, the column width replaces the width given to the
                    // constructor.
                    return ColumnsData.ColumnWidth;
                } else {
                    return availableWidth;
                }
            }
        }

        /// <summary>
        /// Gets the white space handling flags in use.</summary>
        /// <value>The white space handling flags.</value>
        public WhiteSpaceHandlingFlags WhiteSpaceFlags {
            get { return whiteSpaceHandlingFlags; }
        }

        /// <summary>
        /// Gets or sets a saved width value. Not a number until set.</summary>
        /// <value>The saved width.</value>
        public double SavedWidth {
            get { return savedWidth; }
            set { savedWidth = value; }
        }

        /// <summary>
        /// Move on to the next column.</summary>
        public void AdvanceColumn() {
            columnIndex++;
        }

        /// <summary>
        /// Sets the white space handling flags.
        /// </summary>
        /// <param name="whiteSpaceHandlingFlags">The white space handling flags to use.</param>
        /// <returns>The previous value of the white space handling flags.</returns>
        public WhiteSpaceHandlingFlags SwapWhiteSpaceFlags(
            WhiteSpaceHandlingFlags whiteSpaceHandlingFlags
        ) {
            // Callers restore the returned value afterwards, so that nested layouts leave the
            // flags as they found them.
            WhiteSpaceHandlingFlags prevVal = this.whiteSpaceHandlingFlags;
            this.whiteSpaceHandlingFlags = whiteSpaceHandlingFlags;
            return prevVal;
        }

        private WhiteSpaceHandlingFlags whiteSpaceHandlingFlags;
        public const WhiteSpaceHandlingFlags DefaultWhiteSpaceFlags =
            WhiteSpaceHandlingFlags.IncludeAll;
        private ITokenParser resolver = TextDefaults.NullResolver;
        private readonly double availableWidth;
        private readonly DxfMText mtext;
        private int columnIndex;
        /// <summary>
        /// NaN marks "not set", so test it with double.IsNaN rather than by equality.
        /// </summary>
        private double savedWidth = double.NaN;
    }

    #endregion LayoutContext

    #region TextLayoutter

    /// <summary>
    /// A bunch of functions that help span objects lay out complex text
    /// fields.
    /// </summary>
    internal static class TextLayoutter {
        /// <summary>
        /// Lay out the given text with a single scale factor.
        /// This method wraps another method, thereby providing defaults for
        /// the arguments not provided.
        /// </summary>
        /// <param name="layoutContext">Layout context.</param>
        /// <param name="text">The text.</param>
        /// <param name="textHeightFactor">The text height factor.</param>
        /// <param name="textStyle">The text style.</param>
        /// <param name="color">The color.</param>
        /// <param name="initialTransform">An initial transform.</param>
        /// <param name="constraints">Optional constraints to update.</param>
        /// <returns></returns>
        internal static IList<TextChunk> LayoutPlainText(
            LayoutContext layoutContext,
            string text,
            double textHeightFactor,
            DxfTextStyle textStyle,
            Color color,
            Matrix4D initialTransform,
            TextLayoutState constraints
        ) {
            return LayoutText(layoutContext, text, textHeightFactor,
                AttachmentPoint.MiddleLeft, 1.0,
                LineSpacingStyle.Exact,
                textStyle, color, DrawingDirection.LeftToRight,
                initialTransform, constraints);
        }

        /// <summary>
        /// Lay out the given text with a single scale factor.
        /// </summary>
        /// <param name="layoutContext">Layout context.</param>
        /// <param name="text">The text.</param>
        /// <param name="textHeight">Text height.</param>
        /// <param name="attachmentPoint">The attachment point.</param>
        /// <param name="lineSpacingFactor">The line spacing factor.</param>
        /// <param name="lineSpacingStyle">The line spacing style.</param>
        /// <param name="textStyle">The text style.</param>
        /// <param name="color">The color.</param>
        /// <param name="drawingDirection">Left-to-right or top-to-bottom.</param>
        /// <param name="initialTransform">An initial transform.</param>
        /// <param name="constraints">Optional constraints to update. So that
        /// positions where chunks are allowed can be determined visually.
        /// </param>
        /// <returns>A list of text chunks.</returns>
        internal static IList<TextChunk> LayoutText(
            LayoutContext layoutContext,
            string text,
            double textHeight,
            AttachmentPoint attachmentPoint,
            double lineSpacingFactor,
            LineSpacingStyle lineSpacingStyle,
            DxfTextStyle textStyle,
            Color color,
            DrawingDirection drawingDirection,
            Matrix4D initialTransform,
            TextLayoutState constraints
        ) {
            ParagraphLayout[] spanTrees
                = FontLookup.GetSpanTrees(text, textHeight,
                    attachmentPoint, lineSpacingFactor, lineSpacingStyle,
                    textStyle, color, drawingDirection);
            Vector2D offsetResult = Vector2D.Zero;
            IList<TextChunk> result = new List<TextChunk>();
            Bounds2D bounds = new Bounds2D();
            int i = 0;
            // Layout always runs with the default flags. The caller's flags are restored once
            // bounds are measured, before chunks are collected.
            WhiteSpaceHandlingFlags oldFlags
                = layoutContext.SwapWhiteSpaceFlags(
                    LayoutContext.DefaultWhiteSpaceFlags);
            foreach (ParagraphLayout spanTree in spanTrees) {
                // A trailing empty paragraph is skipped, so it neither moves the offset nor widens
                // the bounds. Empty paragraphs before it are still counted.
                if (i < spanTrees.Length-1
                    || !spanTree.IsEmpty()
                ) {
                    // offsetResult is threaded through by reference, so each paragraph starts
                    // where the previous one ended.
                    spanTree.Translate(layoutContext, ref offsetResult,
                        0.0, spanTree.Style.BaselineOffset);
                    Bounds2D newBounds = spanTree.GetBounds(layoutContext, null);
                    if (newBounds.Initialized) {
                        bounds.Update(newBounds);
                    }
                }
                i++;
            }
            layoutContext.SwapWhiteSpaceFlags(oldFlags);
            double offsetX = 0, offsetY = 0;
            // Empty bounds leave a zero offset, and the text stays at its laid-out origin.
            if (bounds.Initialized) {
                switch (attachmentPoint) {
                    case AttachmentPoint.BottomLeft:
                        // Corner1 is the minimum corner and Corner2 the maximum. For example, with
                        // BottomLeft and bounds (2,-3)-(10,1), the text shifts by (-2,3).
                        offsetX = -bounds.Corner1.X;
                        offsetY = -bounds.Corner1.Y;
                        break;
                    case AttachmentPoint.BottomCenter:
                        offsetX = -bounds.Center.X;
                        offsetY = -bounds.Corner1.Y;
                        break;
                    case AttachmentPoint.BottomRight:
                        offsetX = -bounds.Corner2.X;
                        offsetY = -bounds.Corner1.Y;
                        break;
                    case AttachmentPoint.MiddleLeft:
                        offsetX = -bounds.Corner1.X;
                        offsetY = -bounds.Center.Y;
                        break;
                    case AttachmentPoint.MiddleCenter:
                        offsetX = -bounds.Center.X;
                        offsetY = -bounds.Center.Y;
                        break;
                    case AttachmentPoint.MiddleRight:
                        offsetX = -bounds.Corner2.X;
                        offsetY = -bounds.Center.Y;
                        break;
                    case AttachmentPoint.TopLeft:
                        offsetX = -bounds.Corner1.X;
                        offsetY = -bounds.Corner2.Y;
                        break;
                    case AttachmentPoint.TopCenter:
                        offsetX = -bounds.Center.X;
                        offsetY = -bounds.Corner2.Y;
                        break;
                    case AttachmentPoint.TopRight:
                        offsetX = -bounds.Corner2.X;
                        offsetY = -bounds.Corner2.Y;
                        break;
                }
            }
            // At zero width, the text is never shifted horizontally, whatever the attachment.
            if (layoutContext.AvailableWidth == 0.0) {
                offsetX = 0.0;
            }
            Vector2D offset = new Vector2D(offsetX, offsetY);
            // Positions are shifted before chunks are collected, because CollectChunks bakes the
            // position into each chunk's transformation.
            foreach (ParagraphLayout spanTree in spanTrees) {
                spanTree.Position += offset;
                spanTree.CollectChunks(layoutContext, result, initialTransform);
            }

            // Bounds are measured again after the shift, now with the constraints. They therefore
            // describe the placed text in the chosen bounds mode.
            if (constraints != null) {
                bounds.Reset();
                i = 0;
                foreach (ParagraphLayout spanTree in spanTrees) {
                    if (i < spanTrees.Length-1
                        || !spanTree.IsEmpty()
                    ) {
                        Bounds2D visualBounds
                            = spanTree.GetBounds(layoutContext, constraints);
                        if (visualBounds.Initialized) {
                            bounds.Update(visualBounds);
                        }
                    }
                    i++;
                }
                constraints.CurrentBounds.Update(bounds);
            }

            return result;
        }

        /// <summary>
        /// Lay out the given MTEXT object.
        /// </summary>
        /// <param name="mtext">The MTEXT to layout.</param>
        /// <param name="color">The color to use.</param>
        /// <param name="evaluator">The token parser to use.</param>
        /// <returns>The resulting chunks.</returns>
        internal static IList<TextChunk> LayoutMText(DxfMText mtext,
            Color color, ITokenParser evaluator
        ) {
            return LayoutMTextTransformed(mtext, color, evaluator,
                Matrix4D.Identity, null);
        }

        /// <summary>
        /// Lay out the given MTEXT object.
        /// </summary>
        /// <param name="mtext">The MTEXT to layout.</param>
        /// <param name="color">The color to use.</param>
        /// <param name="evaluator">The token parser to use.</param>
        /// <param name="matrix">The matrix, applied on top of the MTEXT's
        /// own transform.</param>
        /// <param name="constraints">The constraints to update for border
        /// sensitivity. Can be null.</param>
        /// <returns>The resulting chunks.</returns>
        internal static IList<TextChunk> LayoutMTextTransformed(DxfMText mtext,
            Color color, ITokenParser evaluator, Matrix4D matrix,
            TextLayoutState constraints) {
            return LayoutText(
                mtext.CreateLayoutContext(evaluator,
                    LayoutContext.DefaultWhiteSpaceFlags),
                mtext.Text, mtext.Height, mtext.AttachmentPoint,
                mtext.LineSpacingFactor, mtext.LineSpacingStyle,
                mtext.Style, color, mtext.DrawingDirection,
                matrix * mtext.Transform,
                constraints
            );
        }

        /// <summary>
        /// Lay out the given MTEXT object.
        /// </summary>
        /// <param name="layoutContext">The layout context.</param>
        /// <param name="model">The model. Is used to determine the style
        /// to use with the MText object.</param>
        /// <param name="mtext">The MTEXT to layout.</param>
        /// <param name="color">The color to use.</param>
        /// <param name="rot">A transformation to pre-apply on the text.</param>
        /// <param name="bounds">Bounds of the result, may be null.</param>
        /// <param name="borderSensitivity">The bounds mode used when
        /// computing the bounds.</param>
        /// <param name="isTopLevel">Whether the MTEXT's own transform is
        /// applied.</param>
        /// <returns>The resulting chunks.</returns>
        internal static IList<TextChunk> LayoutMTextBounds(
            LayoutContext layoutContext,
            DxfModel model, DxfMText mtext, Color color,
            Matrix4D rot, Bounds2D bounds,
            BoundsMode borderSensitivity = BoundsMode.Medium, bool isTopLevel = true
        ) {
            // Constraints exist only when bounds were requested, which is what makes the later
            // dereference valid.
            TextLayoutState constraints
                = bounds != null
                    ? new TextLayoutState {Phase = borderSensitivity}
                    : null;
            DxfTextStyle textStyle = mtext.GetStyle(model);
            IList<TextChunk> result
                = LayoutText(layoutContext, mtext.Text,
                    mtext.Height,
                    mtext.AttachmentPoint,
                    mtext.LineSpacingFactor, mtext.LineSpacingStyle,
                    textStyle,
                    color, mtext.DrawingDirection,
                    (isTopLevel ? rot * mtext.Transform : rot),
                    constraints);
            if (bounds != null) {
                bounds.Update(constraints.CurrentBounds);
            }
            return result;
        }

        /// <summary>
        /// Lay out the given Dxf text entity. The alignment and align-points
        /// determine the layout boundaries for the text object.
        /// </summary>
        /// <param name="dxfText">The text entity.</param>
        /// <param name="color">The color (used in case the color in the chunks in the result
        /// are <see cref="Color.Empty"/>).</param>
        /// <param name="transformation">Additional transformation to apply to the result
        /// chunks.</param>
        /// <param name="bounds">Optional bounds to update.</param>
        /// <param name="flags">White space handling flags.</param>
        /// <returns>A list of chunks with the text in them.</returns>
        internal static IList<TextChunk> LayoutDxfText(DxfText dxfText,
            Color color, Matrix4D transformation,
            Bounds2D bounds,
            WhiteSpaceHandlingFlags flags = WhiteSpaceHandlingFlags.IncludeAll
        ) {
            Vector2D scaling, offset;
            return LayoutDxfTextAligned(dxfText,
                color, transformation, bounds, out scaling, out offset, flags);
        }

        /// <summary>
        /// Lay out the given text.
        /// </summary>
        /// <param name="dxfText">The text to lay out.</param>
        /// <param name="color">The color.</param>
        /// <param name="transformation">A transformation.</param>
        /// <param name="bounds">Optional bounds that get updated.</param>
        /// <param name="translation">OUT: The translation that was applied.</param>
        /// <param name="scaling">OUT: The scaling that was applied.</param>
        /// <param name="flags">Whitespace handling.</param>
        /// <returns></returns>
        internal static IList<TextChunk> LayoutDxfTextAligned(DxfText dxfText,
            Color color, Matrix4D transformation,
            Bounds2D bounds,
            out Vector2D translation, out Vector2D scaling,
            WhiteSpaceHandlingFlags flags = WhiteSpaceHandlingFlags.IncludeAll) {
            double actualHeight = dxfText.Height;
            GlyphRun fontSpan = FontLookup.GetFontSpan(dxfText.DisplayText,
                actualHeight, dxfText.ObliqueAngle, dxfText.WidthFactor,
                dxfText.Style, color);
            Vector2D offsetResult = Vector2D.Zero;
            // A zero width means the single line never wraps.
            LayoutContext context2 = new LayoutContext(0.0,
                                            flags);
            WhiteSpaceHandlingFlags oldFlags
                = context2.SwapWhiteSpaceFlags(
                    LayoutContext.DefaultWhiteSpaceFlags
                );
            fontSpan.Translate(context2, ref offsetResult, 0.0,
                dxfText.Height);
            context2.SwapWhiteSpaceFlags(oldFlags);
            translation = Vector2D.Zero;
            Bounds2D totalBounds = fontSpan.GetBounds(context2, null);
            double scaleX = 1.0, scaleY = 1.0;
            if (totalBounds.Initialized) {
                if (dxfText.Style.IsVertical) {
                    switch (dxfText.HorizontalAlignment) {
                        case TextHorizontalAlignment.Left:
                            // In vertical text, the horizontal alignment acts along Y. Left aligns
                            // the top with the origin.
                            translation.Y = -totalBounds.Max.Y;
                            break;
                        case TextHorizontalAlignment.Middle:
                            translation.Y = -totalBounds.Center.Y;
                            break;
                        case TextHorizontalAlignment.Right:
                            translation.Y = -totalBounds.Min.Y;
                            break;
                    }
                    translation.X = -totalBounds.Center.X;
                } else {
                    if (dxfText.AlignmentPoint2.HasValue) {
                        // Vertical alignment is honored only when a second alignment point exists.
                        // Otherwise the baseline stays at the origin.
                        if (dxfText.VerticalAlignment
                            != TextVerticalAlignment.Baseline
                        ) {
                            switch (dxfText.VerticalAlignment) {
                                case TextVerticalAlignment.Top:
                                    translation.Y = -dxfText.Height;
                                    break;
                                case TextVerticalAlignment.Middle:
                                    translation.Y = -0.5*dxfText.Height;
                                    break;
                                case TextVerticalAlignment.Bottom:
                                    // For Bottom, the font's descent is used when a span exists.
                                    // The bounds minimum is only the fallback.
                                    translation.Y = fontSpan.Spans.Count > 0
                                                        ? fontSpan.Spans[0]
                                                            .Parent
                                                            .Font.Metrics.Descent
                                                        : -totalBounds.Min.Y;
                                    break;
                            }
                        }
                        switch (dxfText.HorizontalAlignment) {
                            case TextHorizontalAlignment.Middle:
                                // Middle centers on both axes. This overrides any vertical
                                // alignment chosen above.
                                translation.Y = -totalBounds.Center.Y;
                                translation.X = -totalBounds.Center.X;
                                break;
                            case TextHorizontalAlignment.Center:
                                translation.X = -totalBounds.Center.X;
                                break;
                            case TextHorizontalAlignment.Left:
                                translation.X = -totalBounds.Corner1.X;
                                break;
                            case TextHorizontalAlignment.Right:
                                translation.X = -totalBounds.Corner2.X;
                                break;
                            case TextHorizontalAlignment.Fit:
                                // Fit stretches only X to span the two alignment points, then
                                // anchors the right edge. Height is unchanged.
                                scaleX = GetTextScaleFactor(dxfText,
                                    totalBounds);
                                totalBounds
                                    = new Bounds2D(
                                        new Point2D(scaleX*totalBounds.Min.X,
                                            totalBounds.Min.Y),
                                        new Point2D(scaleX*totalBounds.Max.X,
                                            totalBounds.Max.Y));
                                translation.X = -totalBounds.Corner2.X;
                                break;
                            case TextHorizontalAlignment.Aligned:
                                scaleX = GetTextScaleFactor(dxfText,
                                    totalBounds);
                                // Aligned scales both axes equally, so the aspect ratio is kept
                                // while matching the width.
                                scaleY = scaleX;
                                totalBounds
                                    = new Bounds2D(
                                        new Point2D(scaleX*totalBounds.Corner1.X,
                                            scaleY*totalBounds.Corner1.Y),
                                        new Point2D(scaleX*totalBounds.Corner2.X,
                                            scaleY*totalBounds.Corner2.Y));
                                translation.X = -totalBounds.Corner2.X;
                                break;
                        }
                    } else {
                        translation.X = -totalBounds.Corner1.X;
                    }
                }
            }
            IList<TextChunk> result = new List<TextChunk>();
            fontSpan.CollectChunks(context2, result,
                transformation *
                    Transformation4D.Translation(translation.X, translation.Y, 0.0) *
                    Transformation4D.Scaling(scaleX, scaleY, 1.0));
            if (bounds != null) {
                // The bounds are moved but not transformed, so they stay in the text's local
                // frame.
                totalBounds.Move(translation.X, translation.Y);
                bounds.Update(totalBounds);
            }
            scaling = new Vector2D(scaleX, scaleY);

            return result;
        }

        /// <summary>
        /// Gets the text scale factor that is in use to produce a text fitted within a
        /// given rectangle.
        /// </summary>
        /// <param name="dxfText">The text.</param>
        /// <param name="bounds">The bounds of the text.</param>
        /// <returns>The scale factor.</returns>
        private static double GetTextScaleFactor(DxfText dxfText, Bounds2D bounds) {
            double currentTotalWidth = bounds.Delta.X;
            // A zero-width text keeps a scale of 1 to avoid dividing by zero. For example, points
            // 10 apart and a width of 4 give a scale of 2.5. The alignment points are taken as
            // they stand, not transformed.
            double result = currentTotalWidth == 0.0 ? 1.0
                                : (dxfText.AlignmentPoint2.Value
                                    -dxfText.AlignmentPoint1).GetLength()
                                        /currentTotalWidth;
            return result;
        }
    }

    #endregion TextLayoutter
}
