using QUAVIRA.Cad.Drawing;
using System.Drawing;
using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Text
{
   /// <summary>
   /// Glyph that delegates to another glyph but has a fixed advance.
   /// </summary>
   internal class DelegatingGlyph : GlyphBase, ICanonicalGlyph
   {
      /// <summary>
      /// All shape, fill and drawing calls go to this glyph; only Advance is replaced.
      /// </summary>
      private readonly GlyphBase _glyph;

      /// <summary>
      /// Constructs a new canonical glyph.
      /// </summary>
      /// <param name="glyph">Glyph to delegate to.</param>
      public DelegatingGlyph(GlyphBase glyph)
      {
         _glyph = glyph;
      }

      /// <summary>
      /// The letter this glyph represents.
      /// </summary>
      public char Letter
      {
         get 
         { 
            return _glyph.Letter; 
         }
      }

      /// <summary>
      /// Returns the shape geometry.
      /// </summary>
      public IShape2D Path
      {
         get 
         { 
            return _glyph.Path; 
         }
      }

      /// <summary>
      /// If true, the glyph is a filled shape, if false, it is a string of lines.
      /// </summary>
      public bool Filled
      {
         get 
         { 
            return _glyph.Filled; 
         }
      }

      /// <summary>
      /// The character advance after rendering the character in a text string.
      /// </summary>
      public Vector2D Advance
      {
         get 
         { 
            // Every instance reports the same advance, one unit in negative Y, whatever the
            // wrapped glyph's own advance is.
            return _advance; 
         }
      }

      /// <summary>
      /// Whether the wrapped glyph has an outline.
      /// </summary>
      public bool HasPath
      {
         get
         {
            return _glyph.HasPath;
         }
      }

      /// <summary>
      /// Returns the corresponding flag of the wrapped glyph.
      /// </summary>
      public bool IsCombining
      {
         get 
         { 
            return _glyph.IsCombining; 
         }
      }

      /// <summary>
      /// Draws the canonical glyph with the specified path drawer, model/world matrix, RGBA color
      /// and chord error tolerance.
      /// </summary>
      /// <param name="pathDrawer">To use for drawing.</param>
      /// <param name="modelToWorldMatrix">Matrix to apply to path geometry.</param>
      /// <param name="color">Color to use for drawing.</param>
      /// <param name="chordError">(Only applies when flattening curve segments).</param>
      public void Draw(IPathDrawer pathDrawer, Matrix4D modelToWorldMatrix, Color color, double chordError)
      {
         _glyph.Draw(pathDrawer, modelToWorldMatrix, color, chordError);
      }

      /// <summary>
      /// Returns the bounds of this glyph which is in a canonical location.
      /// </summary>
      /// <returns>Glyph bounds.</returns>
      public Bounds2D GetBounds()
      {
         return _glyph.GetBounds();
      }

      /// <summary>
      /// The fixed advance of this glyph.
      /// </summary>
      private static readonly Vector2D _advance = new Vector2D(0, -1);
   }
}
