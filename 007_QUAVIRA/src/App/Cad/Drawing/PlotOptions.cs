using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using System.Drawing.Printing;
using System.IO;

namespace QUAVIRA.Cad.Drawing
{
	/// <summary>
	/// Options passed to <see cref="IDxfPlotter.Plot"/> to determine the nature of the plot. I.e. which view to plot
	/// and how to do it.
	/// </summary>
	/// <remarks>
	/// You can modify a restricted set of properties of <see cref="PlotOptions.Default"/> if you want to modify those
	/// defaults, though we don't recommend that.
	/// </remarks>
	public class PlotOptions
	{
        /// <summary>
        /// Default plot options.
        /// </summary>
        public static readonly PlotOptions Default = new PlotOptions( true );

        /// <summary>
        /// Creates a new, modifiable options.
        /// </summary>
        public PlotOptions()
        {
            // Cloned so that changes made through one options instance never alter the shared
            // AcadLikeWithWhiteBackground configuration, and so never alter Default either.
            graphicsConfig = (GraphicsConfig) GraphicsConfig.AcadLikeWithWhiteBackground.Clone();
        }

        /// <summary>
        /// Creates a new, modifiable options with the indicated graphics configuration.
        /// </summary>
        public PlotOptions( GraphicsConfig graphicsConfig )
        {
            // Stored as passed, without a clone or null check. Callers sharing the instance share
            // its later changes.
            this.graphicsConfig = graphicsConfig;
        }

        /// <summary>
        /// Create an immutable options instance, or not (if makeReadOnly is false, in which case the result is the
        /// same as the default constructor).
        /// </summary>
        /// <param name="makeReadOnly"></param>
        protected PlotOptions( bool makeReadOnly ) : this()
        {
            // this() runs first, so the graphics configuration is cloned before the instance is
            // locked.
            if ( makeReadOnly )
                MakeReadOnly();
        }

        bool makeReadOnly;

	    /// <summary>
	    /// Asserts that options may be modified, throwing an exception if it may not.
	    /// </summary>
	    protected void AssertModifiable()
	    {
		    // Only setters call this check. The fields stay writable from inside the class and
		    // from CopyFrom.
		    if ( makeReadOnly )
			    throw new InternalException( "Tried to modify immutable plot options object." );
	    }

	    bool isPlot;

		/// <summary>
		/// Whether the upper right hand corner (containing paper space and model space) should be drawn or not.
		/// </summary>
		public bool IsPlot
		{
			get
			{
				return isPlot;
			}
			set
			{
				AssertModifiable();
				isPlot = value;
			}
		}

		DxfView modelView;

		/// <summary>
		/// If non-null, this view in model space determines what the plot shows.
		/// </summary>
		public DxfView ModelView
		{
			get
			{
				return modelView;
			}
			set
			{
				AssertModifiable();
				modelView = value;
			}
		}

		/// <summary>
		/// A value indicating whether the view of the model-space viewport should be stretched to fit the paper size (true)
		/// or whether the defined side or the shorter bounds side should be fit (false). Usually true.
		/// </summary>
	    bool whenHasActiveVportFitBoundsToPaperSize = true;

		/// <summary>
		/// Flag indicating whether when there is an active viewport, this active viewport should be used to plot, or whether
		/// we should use the entire layout. Something that maintains what AutoCAD does.
		/// </summary>
		public bool WhenHasActiveVportFitBoundsToPaperSize
		{
			get
			{
				return whenHasActiveVportFitBoundsToPaperSize;
			}
			set
			{
				AssertModifiable();
				whenHasActiveVportFitBoundsToPaperSize = value;
			}
		}

		PaperSize modelSpacePaperSize;

		/// <summary>
		/// Overrides the paper size. If not specified, will be acquired from layout (the paper size settings of the printer),
		/// or be what is returned by the print document in case of .NET.
		/// </summary>
		public PaperSize ModelSpacePaperSize
		{
			get
			{
				return modelSpacePaperSize;
			}
			set
			{
				AssertModifiable();
				modelSpacePaperSize = value;
			}
		}

		/// <summary>
		/// The paper size to use as a fallback, if the PlotSettings doesn't specify a paper size to use (or an
		/// unknown one). In practice this value will rarely be used.
		/// </summary>
	    PaperSize paperSizeFallback = PaperSizes.GetPaperSize( PaperKind.A4Rotated );

		/// <summary>
		/// The paper size to use as a fallback, if the PlotSettings doesn't specify a paper size to use (or an
		/// unknown one). In practice this value will rarely be used.
		/// </summary>
		public PaperSize PaperSizeFallback
		{
			get
			{
				return paperSizeFallback;
			}
			set
			{
				AssertModifiable();
				// Null is rejected because the fallback is used whenever the layout gives no
				// usable paper size.
				if ( value == null )
					throw new ArgumentNullException();
				paperSizeFallback = value;
			}
		}

		/// <summary>
		/// A delegate reference, so copies made by CopyFrom share the same function.
		/// </summary>
		Func<PlotArea,PlotArea> getPlotArea = DxfPlotSettings.DefaultGetEffectivePlotArea;

		/// <summary>
		/// A function that should calculate the area of what to plot, given the drawing and layout settings. The 
		/// default is <see cref="DxfPlotSettings.DefaultGetEffectivePlotArea"/>.
		/// </summary>
		public Func<PlotArea,PlotArea> GetPlotArea
		{
			get
			{
				return getPlotArea;
			}
			set
			{
				AssertModifiable();
				// Null is rejected because the plot area is always computed through this delegate.
				if ( value == null )
					throw new ArgumentNullException();
				getPlotArea = value;
			}
		}

		/// <summary>
		/// Determines whether to stroke non-text polygons or not.
		/// </summary>
		public bool StrokeNonTextPolygons
		{
			get
			{
				return strokeNonTextPolygons;
			}
			set
			{
				AssertModifiable();
				strokeNonTextPolygons = value;
			}
		}

		/// <summary>
		/// Determines whether to stroke text polygons or not.
		/// </summary>
		public bool StrokeTextPolygons
		{
			get
			{
				return strokeTextPolygons;
			}
			set
			{
				AssertModifiable();
				strokeTextPolygons = value;
			}
		}

		GraphicsConfig graphicsConfig;

		/// <summary>
		/// The configuration to render with. Initially acad-like with white background is used.
		/// </summary>
		public GraphicsConfig GraphicsConfig
		{
			get
			{
				return graphicsConfig;
			}
			set
			{
				AssertModifiable();
				if ( value == null )
					throw new ArgumentNullException();
				graphicsConfig = value;
			}
		}

		/// <summary>
		/// Custom properties to attach to the options. The plotter may use this internally to store some temp values.
		/// For instance, a renderer may store some intermittently used object during a plot. In order to prevent threading
		/// issues it then can't store them in a property of the plotter implementation, but maybe can attach it to the
		/// options instance provided. It is considered allowed to add, but not remove or modify any custom properties
		/// without the user's explicit consent (or it would indicate a possible bug in the plotter). Especially if the
		/// user provided data to a custom property, the plotter should not mangle with that.
		/// </summary>
		public IDictionary<string, object> CustomProperties
		{
			get
			{
				return customProperties;
			}
		}

		string outputFilename;

		/// <summary>
		/// If non-null, the output filename that the plot will be written to.
		/// </summary>
		public string OutputFilename
		{
			get
			{
				return outputFilename;
			}
			set
			{
				AssertModifiable();
				outputFilename = value;
			}
		}

		/// <summary>
		/// Determines whether polygons are stroked or not.
		/// </summary>
		/// <param name="isTextPolygon"></param>
		/// <returns></returns>
		public bool IsStrokePolygonsEnabled( bool isTextPolygon )
		{
			// Text polygons follow strokeTextPolygons and all others follow strokeNonTextPolygons.
			// Both flags default to false, so nothing is stroked unless enabled.
			return isTextPolygon && strokeTextPolygons || !isTextPolygon && strokeNonTextPolygons;
		}

		/// <summary>
		/// Gets the output filename, if specified or a default otherwise.
		/// </summary>
		/// <param name="dir"></param>
		/// <param name="inputFilenameNoExt"></param>
		/// <param name="extension"></param>
		/// <returns></returns>
		public string GetOutputFilename( string dir, string inputFilenameNoExt, string extension )
		{
			var res = outputFilename;
			// An empty string counts as unset, just like null. Example: dir "out",
			// inputFilenameNoExt "plan", extension ".pdf" gives "out/plan.pdf" on Unix-style
			// paths. The extension is appended verbatim, so it must carry its own dot.
			if ( string.IsNullOrEmpty( res ) )
			{
				// Checked only when a default name is needed. A null dir makes Path.Combine throw
				// instead.
				if ( inputFilenameNoExt == null )
					throw new ArgumentNullException( nameof(inputFilenameNoExt) );
				res = Path.Combine( dir, inputFilenameNoExt + extension );
			}
			return res;
		}

		/// <summary>
		/// Makes these options immutable.
		/// </summary>
		public void MakeReadOnly()
		{
			makeReadOnly = true;
            // The dictionary is wrapped rather than copied, so after this call any Add or Remove
            // through CustomProperties throws NotSupportedException. Keep this after the flag so
            // the lock and the wrapper always go together.
            customProperties = new ReadOnlyDictionary<string, object>( customProperties );
		}

		/// <summary>
		/// Creates a modifiable copy of these options.
		/// </summary>
		/// <returns></returns>
		public virtual PlotOptions Clone()
		{
			// The parameterless constructor gives a fresh mutable Dictionary and an unlocked flag.
			// The copy is therefore modifiable even when this instance is read-only, including
			// Default.
			var res = new PlotOptions();
			res.CopyFrom( this );
			return res;
		}

		/// <summary>
		/// Copies the values of the indicated options into these options.
		/// </summary>
		/// <param name="from"></param>
		public virtual void CopyFrom( PlotOptions from )
		{
			isPlot = from.isPlot;
			modelView = from.modelView;
			whenHasActiveVportFitBoundsToPaperSize = from.whenHasActiveVportFitBoundsToPaperSize;
			modelSpacePaperSize = from.modelSpacePaperSize;
			paperSizeFallback = from.paperSizeFallback;
			getPlotArea = from.getPlotArea;
			strokeNonTextPolygons = from.strokeNonTextPolygons;
			strokeTextPolygons = from.strokeTextPolygons;
			// The configuration is cloned, so changes to the copy's GraphicsConfig object do not
			// reach its source.
			graphicsConfig = (GraphicsConfig) from.graphicsConfig?.Clone();
			// Entries are added to whatever this instance already holds, not swapped in. A key
			// present on both sides throws ArgumentException. When this instance is read-only, Add
			// throws, and by then the scalar fields above have already been overwritten.
			foreach ( KeyValuePair<string, object> pair in from.customProperties )
				customProperties.Add( pair.Key, pair.Value );
			outputFilename = from.outputFilename;
		}

		bool strokeNonTextPolygons;

		bool strokeTextPolygons;

		/// <summary>
		/// Initialised at declaration, so it exists before any constructor body or MakeReadOnly
		/// runs.
		/// </summary>
		IDictionary<string, object> customProperties = new Dictionary<string, object>();
    }
}
