using System.Collections.Generic;
using System.IO;
using QUAVIRA.Drawing;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Finds the font files a drawing depends on beside the drawing's file.
	/// </summary>
	internal static class FontFileLocator
	{
		/// <summary>
		/// Adds a loader that looks in the folder of <paramref name="drawingFilename"/>, when the
		/// drawing has a file name.
		/// </summary>
		public static void AddDirectoryFontLoaders( string drawingFilename, List<IFontFileLoader> loaders )
		{
			if ( !string.IsNullOrEmpty( drawingFilename ) )
			{
				loaders.Add( new DirectoryFontFileLoader( Path.GetDirectoryName( Path.GetFullPath( drawingFilename ) ) ) );
			}
		}

		private sealed class DirectoryFontFileLoader : IFontFileLoader
		{
			private readonly string directory_;

			public DirectoryFontFileLoader( string directory )
			{
				directory_ = directory;
			}

			public QUAVIRA.Drawing.FileInfo GetFileInfo( string filename )
			{
				string path = Path.Combine( directory_, Path.GetFileName( filename ) );
				if ( !File.Exists( path ) )
				{
					return null;
				}
				System.IO.FileInfo info = new System.IO.FileInfo( path );
				return new QUAVIRA.Drawing.FileInfo( info.LastWriteTime, info.Length );
			}
		}
	}
}
