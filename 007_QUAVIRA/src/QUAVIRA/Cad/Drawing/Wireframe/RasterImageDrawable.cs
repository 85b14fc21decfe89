/*
 * Draws a raster image through an IDrawer2D, limited to a list of 2D clip polygons in image
 * coordinates that a matrix maps into OCS, together with a frame drawable built from or passed
 * with those polygons. Bounds and view-dependent bounds come from the frame drawable, while world
 * bounds come from the image's extreme points. Clip sends each polygon through the context
 * clipper, and when any polygon is cut it returns a new instance holding the surviving pieces and
 * the clipped frame. Draw passes those polygons and the combined transform to the drawer.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
    /// <summary>
    /// <see cref="IDrawable"/> showing a raster image.
    /// </summary>
    /// <remarks>
    /// This class is an internal class and may change signature without warning.
    /// </remarks>
    internal class RasterImageDrawable : DrawableBase
    {
        #region FIELDS

        private DxfRasterImage _image;
        /// <summary>
        /// May be null. Clip then builds one rectangle from the image size, and Draw passes null on
        /// to the drawer as it is.
        /// </summary>
        private IList<Polygon2D> _clipRectangles;
        private Matrix4D _imageToOcs;
        private IDrawable _imageFrameDrawable;

        #endregion

        #region CREATION

        /// <summary>
        /// Initializes a new instance of the <see cref="RasterImageDrawable"/> class.
        /// </summary>
        public RasterImageDrawable()
        { }

        public RasterImageDrawable( DxfRasterImage image, Polygon2D clipRectangle, Matrix4D imageToOcs )
        {
            _image = image;
            // Wraps the single polygon so the rest of the class always works with a list.
            _clipRectangles = new[] { clipRectangle };
            _imageToOcs = imageToOcs;

            // Maps each 2D corner of the clip polygon into OCS to form the frame outline.
            Polyline3D worldClipRectangle = new Polyline3D( true );
            foreach ( Point2D point in clipRectangle )
            {
                worldClipRectangle.Add( imageToOcs.TransformTo3D( point ) );
            }

            // A polygon with no points gets the empty drawable, so the frame then has nothing to
            // draw and no outline of its own to bound.
            _imageFrameDrawable = worldClipRectangle.Count > 0 ?
                PolylineDrawable2.CreateDrawable( worldClipRectangle ) :
                EmptyDrawable.Empty;
        }

        /// <summary>
        /// Clip uses this constructor to carry clipped pieces. The frame drawable is taken as given
        /// and is not rebuilt from the polygons.
        /// </summary>
        public RasterImageDrawable( DxfRasterImage image, IList<Polygon2D> clipRectangles, Matrix4D imageToOcs, IDrawable imageFrameDrawable )
        {
            _image = image;
            _clipRectangles = clipRectangles;
            _imageToOcs = imageToOcs;
            _imageFrameDrawable = imageFrameDrawable;
        }

        #endregion

        #region INTERFACES

        /// <summary>
        /// Gets or sets the <see cref="DxfRasterImage"/>.
        /// </summary>
        /// <value>
        /// The <see cref="DxfRasterImage"/>.
        /// </value>
        public DxfRasterImage Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// Gets or sets the polygons used to clip portions of the image.
        /// </summary>
        /// <value>
        /// The polygons used to clip portions of the image.
        /// </value>
        public IList<Polygon2D> Polygons
        {
            get { return _clipRectangles; }
            set { _clipRectangles = value; }
        }

        /// <summary>
        /// Gets or sets the transform for the image to OCS coordinates.
        /// </summary>
        /// <value>
        /// The transform for the image to OCS coordinates.
        /// </value>
        public Matrix4D Transform
        {
            get { return _imageToOcs; }
            set { _imageToOcs = value; }
        }

        #endregion

        #region IDrawable INTERFACE METHODS

        public override IBounds3D Bounds
        {
            get { return _imageFrameDrawable.Bounds; }
        }

        public override bool ClipTest( DrawableDrawContext drawContext, ref bool inside )
        {
            return DrawableBase.TestBounds( drawContext, this, ref inside );
        }

        public override IBounds3D GetBounds( DrawableDrawContext drawContext, out bool changesWithView )
        {
            return _imageFrameDrawable.GetBounds( drawContext, out changesWithView );
        }

        public override InsideTestResult Clip( DrawableDrawContext drawContext, out IDrawable clippedFigure )
        {
            IClipper3D clipper = drawContext.ContextState?.Clipper;
            if ( clipper == null )
            {
                clippedFigure = this;
                return InsideTestResult.Inside;
            }

            // Combines the two transforms so the clipper receives image-space polygons mapped into
            // the context coordinate system.
            Matrix4D imageToClipCs = drawContext.ContextState.OcsToContextCs * _imageToOcs;
            InsideTestResult overall = InsideTestResult.Inside;
            bool fully = true;
            // Capacity is only a starting size, 1 for the rectangle built below. Clipping can
            // yield more pieces than this.
            List<Polygon2D> clippedClipRectangles = new List<Polygon2D>( _clipRectangles?.Count ?? 1 );
            IList<Polygon2D> rectangles = _clipRectangles;
            // With no clip polygons, the whole image is clipped as one rectangle.
            if ( rectangles == null )
            {
                Size2D size = _image.Size;
                // A zero size falls back to the bitmap's pixel dimensions, per axis.
                if ( size.X == 0 )
                {
                    size.X = _image.ImageDef.Bitmap.Width;
                }
                if ( size.Y == 0 )
                {
                    size.Y = _image.ImageDef.Bitmap.Height;
                }

                // Extends half a pixel outward so the rectangle covers whole pixels. For example,
                // a 100 by 50 image gives corners (-0.5, -0.5) and (99.5, 49.5).
                const double min = 0 - 0.5;
                double max = size.X - 0.5;
                const double min2 = 0 - 0.5;
                double max2 = size.Y - 0.5;
                rectangles = new List<Polygon2D>();
                rectangles.Add( new Polygon2D( new[]
                {
                    new Point2D( min, min2 ),
                    new Point2D( max, min2 ),
                    new Point2D( max, max2 ),
                    new Point2D( min, max2 ),
                } ) );
            }

            foreach ( Polygon2D rectangle in rectangles )
            {
                Bounds2D rectangleBounds = new Bounds2D();
                rectangleBounds.Update( rectangle );

                // One polygon can come back as several pieces. All of them are kept, and any cut
                // clears the fully-inside flag.
                IList<IList<Point2D>> clipResult = clipper.ClipPolygon( rectangle, rectangleBounds, imageToClipCs, out bool isClipped );
                if ( isClipped )
                {
                    fully = false;
                }
                if ( clipResult.Count > 0 )
                {
                    foreach ( IList<Point2D> clippedRectangle in clipResult )
                    {
                        clippedClipRectangles.Add( new Polygon2D( clippedRectangle ) );
                    }
                }
            }

            // No polygon reported a cut, so the original instance is returned unchanged.
            if ( fully )
            {
                clippedFigure = this;
                return InsideTestResult.Inside;
            }

            // Every polygon was clipped away completely.
            if ( clippedClipRectangles.Count == 0 )
            {
                clippedFigure = EmptyDrawable.Empty;
                overall = InsideTestResult.Outside;
            }
            else
            {
                // The frame is clipped on its own so its outline follows the clipped image. Its
                // inside/outside result is not used here.
                _imageFrameDrawable.Clip( drawContext, out IDrawable clippedImageFrameDrawable );
                // Returns a new instance rather than changing this one, so the unclipped drawable
                // stays usable.
                clippedFigure = new RasterImageDrawable( _image, clippedClipRectangles, _imageToOcs, clippedImageFrameDrawable ); 
                overall = InsideTestResult.BothSides;
            }

            return overall;
        }

        public override void Draw( DrawableDrawContext drawContext, IDrawer2D drawer2D )
        {
            // Combines OCS to DCS with image to OCS, so the drawer maps image coordinates straight
            // to display coordinates.
            drawer2D.DrawImage( _image, _clipRectangles, drawContext.CurrentCoordSystem.OcsToDcs * _imageToOcs );

            // The frame is drawn only when the configuration asks for it.
            if ( drawContext.Config.DrawImageFrame )
            {
                _imageFrameDrawable.Draw( drawContext, drawer2D );
            }
        }

        public override void GetWorldBounds( DrawableDrawContext drawContext, Bounds3D worldBounds, bool addWithExtremes )
        {
            Matrix4D imageToDcs = drawContext.CurrentCoordSystem.OcsToDcs * _imageToOcs;
            // Uses the image's extreme points and not the clip polygons, so world bounds cover the
            // whole image even after clipping.
            foreach ( Point2D point in _image.ExtremePoints )
            {
                worldBounds.Update( imageToDcs.TransformTo3D( point ) );
            }
        }

        #endregion
    }
}
