using QUAVIRA.Cad.Drawing;
using QUAVIRA.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Cad.Drawing.Wireframe
{
	/// <summary>
	/// <see cref="IDrawable"/> showing a single line.
	/// </summary>
	/// <remarks>
	/// This class is an internal class and may change signature without warning.
	/// </remarks>
	internal class LineSegmentDrawable : IDrawable, IDrawableWithOptionalBounds, IDrawableFactory
	{
	    #region FIELDS

	    /// <summary>
		/// Start point.
		/// </summary>
		public Point3D Start;

		/// <summary>
		/// End point.
		/// </summary>
		public Point3D End;

		#endregion

		#region CREATION

		/// <summary>
		/// Initializes a new instance of the <see cref="LineSegmentDrawable"/> class.
		/// </summary>
		public LineSegmentDrawable()
		{}

        /// <summary>
        /// Initializes a new instance of the <see cref="LineSegmentDrawable"/> class.
        /// </summary>
        /// <param name="start">Start point.</param>
        /// <param name="end">End point.</param>
        public LineSegmentDrawable( Point3D start, Point3D end )
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LineSegmentDrawable"/> class.
        /// </summary>
        /// <param name="segment">The <see cref="Segment3D"/>.</param>
		public LineSegmentDrawable( Segment3D segment )
		{
			Start = segment.Start;
			End = segment.End;
		}

		#endregion

		#region IDrawable INTERFACE METHODS

		/// <summary>
		/// Gets the relative depth offset for the drawable's clip space. 
		/// </summary>
		/// <value>
		/// The relative depth offset for the drawable's clip space.
		/// </value>
        public int CsDepthOffset
		{
			get { return 0; }
		}

        public IBounds3D GetBounds( DrawableDrawContext drawContext, out bool changesWithView )
		{
			IBounds3D fixedBounds = new Segment3D( Start, End );
            IBounds3D bounds = DrawableBase.ExpandBoundsForLineType( drawContext, fixedBounds, CsDepthOffset );
			// A null result from the line type expansion means the extents depend on the view, and
			// the bare segment is returned in that case.
			changesWithView = bounds == null;
			return changesWithView ? fixedBounds : bounds;
		}

		public void Draw( DrawableDrawContext drawContext, IDrawer2D drawer2D )
		{
			Matrix4D ocsToDcs = drawContext.CurrentCoordSystem.OcsToDcs;
			if ( drawContext.DrawContinuousLineType )
			{
				drawer2D.DrawLine( ocsToDcs.TransformTo2D( Start ), ocsToDcs.TransformTo2D( End ) );
			}
            else
            {
                // Use temp array to avoid allocation.
                drawContext.pointBuffer3D[ 0 ] = Start;
                drawContext.pointBuffer3D[ 1 ] = End;
                drawContext.PendingState.DrawPolyline( drawContext, drawer2D, drawContext.pointBuffer3D, false, drawContext.LineType );
            }
        }

        public void GetWorldBounds( DrawableDrawContext drawContext, Bounds3D worldBounds, bool addWithExtremes )
        {
            Matrix4D ocsToDcs = drawContext.CurrentCoordSystem.OcsToDcs;
            worldBounds.Update(ocsToDcs.Transform(Start));
            worldBounds.Update(ocsToDcs.Transform(End));
            // Dashes can reach beyond the endpoints, so a line type with non-zero length also adds
            // the dashed line extents.
            if ( !drawContext.DrawContinuousLineType && drawContext.LineType.HasNonZeroLength( drawContext.Model ) )
            {
                // A new array is passed here rather than the shared point list.
                drawContext.PendingState.DrawDashedPolylinePoints( drawContext, worldBounds.Update, new[]{Start, End}, false, drawContext.LineType );
            }
		}

		public InsideTestResult Clip( DrawableDrawContext drawContext, out IDrawable clippedFigure )
		{
			IClipper3D clipper = drawContext.ContextState?.Clipper;
			if ( clipper == null )
			{
				clippedFigure = this;
				return InsideTestResult.Inside;
			}

            InsideTestResult result;
            // Dashed lines are clipped as a clipped polyline, which converts the points to clip
            // space on its own, so the dash pattern can be drawn from the clipped result.
            if ( !drawContext.DrawContinuousLineType && drawContext.LineType.HasNonZeroLength( drawContext.Model ) )
            {
                ClippedPolylineDrawable polylineDrawable = new ClippedPolylineDrawable( new ClippedPolyline3D( new Polyline3D( new[] { Start, End } ) ), CsDepthOffset, ClippedPolylineDrawable.DefaultIndices );
                result = polylineDrawable.Clip( drawContext, out clippedFigure );
                // A partial result keeps the clipped polyline drawable returned by the clip call.
                switch ( result )
                {
                    case InsideTestResult.Inside:
                        clippedFigure = this;
                        break;
                    case InsideTestResult.Outside:
                        clippedFigure = EmptyDrawable.Empty;
                        break;
                }
            }
            else
            {
			    // This branch transforms the endpoints to context coordinates itself before
			    // handing them to the clipper.
			    Matrix4D ccs = drawContext.ContextState.OcsToContextCs;
				ClippedPolyline3D polyline = new ClippedPolyline3D( new Polyline3D( new[] { ccs.Transform( Start ), ccs.Transform( End ) } ) );
                result = clipper.Clip( polyline, out ClippedPolyline3D clipped );
                switch ( result )
                {
                    case InsideTestResult.Inside:
                        clippedFigure = this;
                        break;
                    case InsideTestResult.Outside:
                        clippedFigure = EmptyDrawable.Empty;
                        break;
                    default:
                        // The partial result lives in context coordinates, so the context's depth
                        // offset is used in place of this drawable's offset.
                        clippedFigure = new ClippedPolylineDrawable( clipped, drawContext.ContextState.ContextCsDepthOffset, ClippedPolylineDrawable.DefaultIndices );
                        break;
                }
            }
			return result;
		}

		#endregion

		/// <summary>
		/// Drawable to use for bounds testing.
		/// </summary>
		public IDrawable BoundsDrawable
		{
			get { return this; }
		}

		/// <summary>
		/// 3D bounds for the drawable.
		/// </summary>
		public IBounds3D Bounds
		{
			get { return new Segment3D( Start, End ); }
		}

		/// <summary>
		/// Checks whether the instance could fall outside of the clipping rectangle.
		/// </summary>
		/// <param name="drawContext">The <see cref="DrawableDrawContext"/>.</param>
		/// <param name="inside">Supply with the result of a previous evaluation,
		/// for instance of another related instance and receive the result.</param>
        /// <returns>If <c>true</c> then the instance could fall outside of the clipping region.</returns>
		public bool ClipTest( DrawableDrawContext drawContext, ref bool inside )
		{
			Matrix4D viewClip = drawContext.CurrentCoordSystem.OcsToViewClipCs.Matrix;
			// A true inside flag or no clip square skips the test; otherwise the line counts as
			// possibly outside unless the square reports it fully outside.
			return inside || drawContext.ClipSquare == null || drawContext.ClipSquare.ClipTest( viewClip.TransformTo2D( Start ),
			                                                                                    viewClip.TransformTo2D( End ) ) !=
			       InsideTestResult.Outside;
		}

        #region IDrawableFactory INTERFACE METHODS

        /// <summary>
        /// Returns an <see cref="IDrawableInstance"/> instance of the drawable in the specified context.
        /// </summary>
        /// <param name="drawContext">The <see cref="DrawableDrawContext"/>.</param>
        /// <returns></returns>
        IDrawableInstance IDrawableFactory.CreateInstance( DrawableDrawContext drawContext )
        {
            // The factory hands out a wrapper that serves bounds only, with this instance as its
            // source.
            return new EmptyDrawableInstance.BoundsWrapperInstance( this );
        }

        #endregion
    }
}
