/*
 * Holds one character with its outline shape, advance and fill flag, and draws itself by handing
 * the outline to an IPathDrawer as a text path. Bounds are computed from the outline on the first
 * request and kept after that.
 */
using QUAVIRA.Cad.Drawing ;
using QUAVIRA.Math ;
using QUAVIRA.Math.Geometry ;
using QUAVIRA.Text ;

namespace QUAVIRA.Cad.Model.Text
{
	internal class Glyph : GlyphBase, ICanonicalGlyph
	{
		private char _letter ;
		private IShape2D _path ;
		private bool _filled ;
		private readonly Vector2D _advance ;
		private volatile Bounds2D _bounds ;

		public Glyph(char letter, IShape2D path, Vector2D advance, bool filled)
		{
			_advance = advance ;
			_letter = letter ;
			// A null outline is replaced by the shared null shape, so this constructor never
			// leaves Path null.
			_path = path != null ? path : ShapeTool.NullShape ;
			_filled = filled ;
		}

		/// <summary>
		/// Sets only the letter: Path stays null, HasPath is false, Advance is zero and Filled is
		/// false.
		/// </summary>
		public Glyph(char letter)
		{
			_letter = letter ;
		}

		public char Letter
		{
			get { return _letter ; }
		}

		public IShape2D Path
		{
			get { return _path ; }
		}

		public bool Filled
		{
			get { return _filled ; }
		}

		public bool HasPath
		{
			get { return _path != null ; }
		}

		/// <summary>
		/// Whether the letter is a combining mark (an accent drawn over the letter before it).
		/// </summary>
		public bool IsCombining
		{
			get
			{
				// For example, U+0301 is a NonSpacingMark and gives true, while 'a' gives false.
				System.Globalization.UnicodeCategory category = char.GetUnicodeCategory( _letter ) ;
				return category == System.Globalization.UnicodeCategory.NonSpacingMark ||
					category == System.Globalization.UnicodeCategory.SpacingCombiningMark ||
					category == System.Globalization.UnicodeCategory.EnclosingMark ;
			}
		}

		public void Draw(IPathDrawer pathDrawer, Matrix4D transform, Color color, double thicknessOffset)
		{
			pathDrawer.DrawPath(_path, transform, color, _filled, true, thicknessOffset) ;
		}

		public QUAVIRA.Math.Vector2D Advance
		{
			get { return _advance ; }
		}

		public Bounds2D GetBounds()
		{
			// Double-checked locking: the volatile field lets readers skip the lock once bounds
			// are set, and the second test stops two threads from both building them.
			if (_bounds == null)
			{
				lock (this)
				{
					if (_bounds == null)
					{
						Bounds2D bounds = new Bounds2D() ;
						_path.AddToBounds(bounds) ;
						// The field is assigned only after filling, so other threads never see a
						// half-built Bounds2D.
						_bounds = bounds ;
					}
				}
			}
			return _bounds ;
		}

		public override string ToString()
		{
			return _letter.ToString(System.Globalization.CultureInfo.InvariantCulture) ;
		}
	}
}
