using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.OpenGL.Win
{
	/// <summary>
	/// An OpenGL rendering context drawing into a window. It is made with GLX (Mesa's libGL) on
	/// the window's X11 handle, as Mono's Windows Forms runs on X11: the context takes the visual
	/// the window was created with, which must support OpenGL, and it is double buffered where
	/// the descriptor asks for it and the visual has it.
	/// </summary>
	public sealed class RenderingContext : IDisposable
	{
		private RenderingContext( IntPtr display, IntPtr window, IntPtr context, bool doubleBuffered )
		{
			display_ = display;
			window_ = window;
			context_ = context;
			doubleBuffered_ = doubleBuffered;
		}

		/// <summary>
		/// Creates a rendering context for the window <paramref name="handle"/> with the pixel
		/// format <paramref name="pfd"/> asks for.
		/// </summary>
		public static RenderingContext FromWindowHandle( IntPtr handle, PixelFormatDescriptor pfd )
		{
			// A connection of its own: X window ids are the server's, so GLX draws into the
			// window that the Windows Forms connection made.
			IntPtr display = XOpenDisplay( IntPtr.Zero );
			if ( display == IntPtr.Zero )
				throw new InvalidOperationException( "Cannot open the X display (DISPLAY: " + Environment.GetEnvironmentVariable( "DISPLAY" ) + ")." );
			IntPtr visualInfo = IntPtr.Zero;
			try
			{
				XWindowAttributes attributes;
				if ( XGetWindowAttributes( display, handle, out attributes ) == 0 )
					throw new ArgumentException( "The handle is no X window.", "handle" );
				XVisualInfo template = new XVisualInfo();
				template.VisualId = XVisualIDFromVisual( attributes.Visual );
				int count;
				visualInfo = XGetVisualInfo( display, VisualIDMask, ref template, out count );
				int useGL;
				if ( visualInfo == IntPtr.Zero || glXGetConfig( display, visualInfo, GLX_USE_GL, out useGL ) != 0 || useGL == 0 )
					throw new InvalidOperationException( "The window's visual does not support OpenGL." );
				int doubleBuffer;
				glXGetConfig( display, visualInfo, GLX_DOUBLEBUFFER, out doubleBuffer );
				IntPtr context = glXCreateContext( display, visualInfo, IntPtr.Zero, true );
				if ( context == IntPtr.Zero )
					throw new InvalidOperationException( "glXCreateContext failed." );
				return new RenderingContext( display, handle, context, doubleBuffer != 0 && ( pfd.Flags & PFD.Flags.DOUBLEBUFFER ) != 0 );
			}
			catch
			{
				XCloseDisplay( display );
				throw;
			}
			finally
			{
				if ( visualInfo != IntPtr.Zero )
					XFree( visualInfo );
			}
		}

		/// <summary>
		/// Makes this the context that the GL calls of the calling thread draw with.
		/// </summary>
		public void MakeCurrent()
		{
			if ( !glXMakeCurrent( display_, window_, context_ ) )
				throw new InvalidOperationException( "glXMakeCurrent failed." );
		}

		/// <summary>
		/// Shows what was drawn: the back buffer of a double-buffered context, or the drawing
		/// flushed to the window.
		/// </summary>
		public void SwapBuffers()
		{
			if ( doubleBuffered_ )
				glXSwapBuffers( display_, window_ );
			else
				GL.Flush();
			XSync( display_, false );
		}

		/// <summary>
		/// Releases the context and its X connection.
		/// </summary>
		public void Dispose()
		{
			if ( context_ == IntPtr.Zero )
				return;
			if ( glXGetCurrentContext() == context_ )
				glXMakeCurrent( display_, IntPtr.Zero, IntPtr.Zero );
			glXDestroyContext( display_, context_ );
			XCloseDisplay( display_ );
			context_ = IntPtr.Zero;
		}

		private const string LibGL = "libGL.so.1";
		private const string LibX11 = "libX11.so.6";
		private const int GLX_USE_GL = 1;
		private const int GLX_DOUBLEBUFFER = 5;
		private const int VisualIDMask = 0x1;

		[StructLayout( LayoutKind.Sequential )]
		private struct XWindowAttributes
		{
			public int X, Y, Width, Height, BorderWidth, Depth;
			public IntPtr Visual;
			public IntPtr Root;
			public int Class, BitGravity, WinGravity, BackingStore;
			public IntPtr BackingPlanes, BackingPixel;
			public int SaveUnder;
			public IntPtr Colormap;
			public int MapInstalled, MapState;
			public IntPtr AllEventMasks, YourEventMask, DoNotPropagateMask;
			public int OverrideRedirect;
			public IntPtr Screen;
		}

		[StructLayout( LayoutKind.Sequential )]
		private struct XVisualInfo
		{
			public IntPtr Visual;
			public IntPtr VisualId;
			public int Screen, Depth, Class;
			public IntPtr RedMask, GreenMask, BlueMask;
			public int ColormapSize, BitsPerRgb;
		}

		[DllImport( LibX11 )]
		private static extern IntPtr XOpenDisplay( IntPtr name );
		[DllImport( LibX11 )]
		private static extern int XCloseDisplay( IntPtr display );
		[DllImport( LibX11 )]
		private static extern int XGetWindowAttributes( IntPtr display, IntPtr window, out XWindowAttributes attributes );
		[DllImport( LibX11 )]
		private static extern IntPtr XVisualIDFromVisual( IntPtr visual );
		[DllImport( LibX11 )]
		private static extern IntPtr XGetVisualInfo( IntPtr display, int mask, ref XVisualInfo template, out int count );
		[DllImport( LibX11 )]
		private static extern int XFree( IntPtr data );
		[DllImport( LibX11 )]
		private static extern int XSync( IntPtr display, bool discard );
		[DllImport( LibGL )]
		private static extern int glXGetConfig( IntPtr display, IntPtr visualInfo, int attribute, out int value );
		[DllImport( LibGL )]
		private static extern IntPtr glXCreateContext( IntPtr display, IntPtr visualInfo, IntPtr shareList, bool direct );
		[DllImport( LibGL )]
		private static extern bool glXMakeCurrent( IntPtr display, IntPtr drawable, IntPtr context );
		[DllImport( LibGL )]
		private static extern IntPtr glXGetCurrentContext();
		[DllImport( LibGL )]
		private static extern void glXSwapBuffers( IntPtr display, IntPtr drawable );
		[DllImport( LibGL )]
		private static extern void glXDestroyContext( IntPtr display, IntPtr context );

		private readonly IntPtr display_;
		private readonly IntPtr window_;
		private IntPtr context_;
		private readonly bool doubleBuffered_;
	}
}
