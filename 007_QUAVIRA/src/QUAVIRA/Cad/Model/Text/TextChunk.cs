using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Model.Text {
#region TextChunk

    /// <summary>
    /// Instances of this class are a part of the layouted text model, of
    /// the <see cref="ILayoutedText"/> type. They cover the part of a text
    /// that gets laid out as a single entity in one coordinate system.
    /// < p>
    /// The methods involved in constructing and laying out a textual entity
    /// can output lists of these chunks as they know how to draw and
    /// mathematically manipulate themselves. An instance of this class has
    /// one transformation associated with it: its orientation, from which
    /// <see cref="Position"/> and <see cref="Transformation"/> are computed.
    /// </summary>
    public class TextChunk {
        /// <summary>
        /// Construct an instance out of the given arguments.
        /// </summary>
        /// <param name="text">The text that this text chunk represents.</param>
        /// <param name="transformation">The initial transformation that
        /// this text chunk contains.</param>
        public TextChunk(
            ILayoutedText text, Matrix4D transformation
        ) {
            this.text = text;
            this.transformation = transformation;
        }

        /// <summary>
        /// Gets the text that this text chunk contains. The text holds its
        /// glyph forms, and can be laid out/drawn.
        /// </summary>
        /// <value>The text.</value>
        public ILayoutedText Text { get { return text; } }

        /// <summary>
        /// Gets the position of the text. This is the translation part of
        /// the text's transformation.</summary>
        /// <value>The position.</value>
        public Point3D Position {
            get {
                return new Point3D(transformation.M03, transformation.M13,
                    transformation.M23);
            }
        }

        /// <summary>
        /// Gets the transformation that this text chunk applies to its
        /// text.</summary>
        /// <value>The transformation.</value>
        public Matrix4D Transformation { get { return transformation; } }

        /// <summary>
        /// Gets the font that this text chunk uses.</summary>
        /// <value>The font.</value>
        public IDxfFont Font {
            get { return text.Font; }
        }

        /// <summary>
        /// Get the color that the text chunk contains.</summary>
        /// <value>The color.</value>
        public Color Color {
            get { return text.Color; }
        }

        /// <summary>
        /// Gets the lining shapes of this text chunk.
        /// </summary>
        /// <value>The lining shapes.</value>
        public IShape2D[] Linings {
            // A chunk without linings returns one shared empty array, so callers never receive
            // null. Callers must not write into it.
            get { return linings ?? emptyLinings; }
        }

        /// <summary>
        /// Draw the text chunk, and its linings.
        /// </summary>
        /// <param name="drawer">The <see cref="IPathDrawer"/> implementation
        /// doing the actual drawing.</param>
        /// <param name="insertionTransformation">The transformation to draw
        /// the text chunk with. This transformation will be applied on top of
        /// the text chunk's own transformation.</param>
        /// <param name="extrusion">The Dxf entity extrusion vector's Z
        /// component, the only part needed to display the 2D paths
        /// correctly.</param>
        public void Draw(IPathDrawer drawer, Matrix4D insertionTransformation,
            double extrusion
        ) {
            // The insertion transformation is applied outside the chunk's own transformation, so
            // linings and glyphs share one frame.
            Matrix4D t = insertionTransformation*Transformation;
            text.Draw(drawer, t, extrusion);
            if (linings != null) {
                foreach (IShape2D lining in linings) {
                    // Linings are drawn in the text's color, so they always match the glyphs they
                    // underline.
                    drawer.DrawPath(lining, t, text.Color, false, true, extrusion);
                }
            }
        }

        /// <summary>
        /// Draw the text in this chunk, but not its linings.
        /// </summary>
        /// <param name="drawer">The <see cref="IPathDrawer"/> implementation
        /// doing the actual drawing.</param>
        /// <param name="insertionTransformation">The transformation to draw
        /// the text chunk with. This transformation will be applied on top of
        /// the text chunk's own transformation.</param>
        /// <param name="extrusion">The Dxf entity extrusion vector's Z
        /// component, the only part needed to display the 2D paths
        /// correctly.</param>
        public void DrawText(
            IPathDrawer drawer, Matrix4D insertionTransformation,
            double extrusion
        ) {
            Matrix4D t = insertionTransformation*Transformation;
            text.Draw(drawer, t, extrusion);
        }

        /// <summary>
        /// Draw the linings of this chunk, but not its text.</summary>
        /// <param name="drawer">The drawer.</param>
        /// <param name="insertionTransformation">The insertion transformation.</param>
        /// <param name="extrusion">The extrusion.</param>
        public void DrawLinings(
            IPathDrawer drawer, Matrix4D insertionTransformation,
            double extrusion
        ) {
            if (linings != null) {
                Matrix4D t = insertionTransformation*Transformation;
                foreach (IShape2D lining in linings) {
                    drawer.DrawPath(lining, t, text.Color, false, true, extrusion);
                }
            }
        }

        /// <summary>
        /// Gets the font path of this text chunk. This is the path defined by
        /// the glyphs of the text contained in the text chunk, in its
        /// coordinate systems.
        /// </summary>
        public IShape2D FontPath {
            get { return text.TransformedPath; }
        }

        /// <summary>
        /// Add a line from start to end to the lining of the text chunk.
        /// </summary>
        /// <param name="start">The start of the line.</param>
        /// <param name="end">The end of the line.</param>
        public void AddLine(Point2D start, Point2D end) {
            // Line2D takes a start point and a direction, so the end point is turned into an
            // offset first.
            AddLining(new Line2D(start, end - start));
        }

        /// <summary>
        /// Add a line from (startX, startY) to (endX, endY) to
        /// the chunk lining.
        /// </summary>
        /// <param name="startX">The start x.</param>
        /// <param name="startY">The start y.</param>
        /// <param name="endX">The end x.</param>
        /// <param name="endY">The end y.</param>
        public void AddLine(double startX, double startY, double endX,
            double endY
        ) {
            AddLining(new Line2D(startX, startY, endX - startX, endY - startY));
        }

        /// <summary>
        /// Add a lining to this chunk.
        /// </summary>
        /// <param name="lining">The lining.</param>
        public void AddLining(IShape2D lining) {
            // The array grows by exactly one slot per call, which keeps it sized to its count.
            // Adding many linings therefore costs quadratic copying.
            if (linings == null) {
                linings = new IShape2D[] {lining};
            } else {
                IShape2D[] newLinings = new IShape2D[linings.Length + 1];
                System.Array.Copy(linings, newLinings, linings.Length);
                newLinings[linings.Length] = lining;
                linings = newLinings;
            }
        }

        /// <summary>
        /// Transform this chunk using the given <see cref="ITransformer4D"/>.
        /// </summary>
        /// <remarks>This method can be used to perform an orthogonal projection to
        /// map a text chunk on a plane, e.g.</remarks>
        /// <param name="transformer">The transformer.</param>
        public void Transform(ITransformer4D transformer) {
            // Rebuilds the transformation from the images of three points: the origin and the ends
            // of the text's width and height. A non-linear or projective transformer is therefore
            // approximated by an affine frame at the text's origin.
            Vector4D O = new Vector4D(0, 0, 0, 1);
            Point3D p0p = transformer.TransformToPoint3D(transformation*O);
            // Bounds are measured with white space ignored, so a text that is empty or only blanks
            // gives a zero delta. The divisions below then have no finite result.
            Bounds2D bounds = text.Font.Metrics.GetBounds(text.Text,
                WhiteSpaceHandlingFlags.Ignore, false);
            Vector4D Px = O+new Vector4D(bounds.Delta.X, 0.0, 0, 0);
            Point3D pxp = transformer.TransformToPoint3D(transformation*Px);
            Vector4D Py = O+new Vector4D(0, bounds.Delta.Y, 0, 0);
            Point3D pyp = transformer.TransformToPoint3D(transformation*Py);
            // The axes are rescaled to unit source length. For example, a width of 4 that maps to
            // a segment of length 2 gives an X axis of length 0.5, so the scale carries over into
            // the new frame.
            Vector3D X = (pxp-p0p)/bounds.Delta.X;
            Vector3D Y = (pyp-p0p)/bounds.Delta.Y;
            // Z is derived from X and Y rather than transformed, so a projection onto a plane
            // still yields a full coordinate system.
            Vector3D Z = Vector3D.CrossProduct(X, Y);
            transformation = Transformation4D.GetCoordSystem(X, Y, Z, p0p);
        }

        public override string ToString() {
            // A chunk built with a null text falls back to a fixed lookup string.
            if (text != null) {
                return text.ToString();
            } else {
                return global::StringLookup.GetString(14922);
            }
        }

        private readonly ILayoutedText text;
        private Matrix4D transformation;
        private IShape2D[] linings;

        private static readonly IShape2D[] emptyLinings
            = new IShape2D[0];
    }

    #endregion TextChunk
}
