using System;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Tables {
  /// <summary>
  /// A collection of viewport entity headers that mirrors the
  /// viewports of the active layout.
  /// </summary>
  internal class ViewportHeaderCollection : ActiveDxfHandledObjectCollection<DxfViewportEntityHeader> {

    /// <summary>
    /// Rebuilds the headers so that header 0 stands apart and header i+1 matches layout viewport i.
    /// Existing headers are reused in place, and any left over are dropped at the end.
    /// </summary>
    internal void UpdateFromLayout( DxfModel model ) {
      // An empty collection gets one header first so that this[0] below always exists. The clear
      // just after can still leave it empty.
      if ( Count == 0 ) {
        Add( new DxfViewportEntityHeader() );
      }

      DxfLayout layout = model.GetActiveLayout();
      if ( layout == null || layout.Viewports.Count == 0 ) {
        // No layout or a layout without viewports, so there is nothing to mirror:
        Clear();
        return;
      }

      // The first header is not tied to a layout viewport:
      DxfViewportEntityHeader modelViewportHeader = this[0];
      modelViewportHeader.Viewport = null;
      modelViewportHeader.Name = string.Empty;
      modelViewportHeader.StandardFlags = StandardFlags.IsReferenced;

      // Three viewports and five headers give headers 1..3 reused, and the loop at the end removes
      // header 4. Three viewports and one header give three new headers added.
      for ( int i = 0; i < layout.Viewports.Count; i++ ) {
        DxfViewport vp = layout.Viewports[i];

        DxfViewportEntityHeader header;
        if ( i + 1 < Count ) {
          header = this[i + 1];
        }
        else {
          header = new DxfViewportEntityHeader();
          Add( header );
        }

        header.Viewport = vp;
        header.StandardFlags = StandardFlags.IsReferenced;
        // A header is marked on only while its viewport is not disabled.
        header.IsEnabled = !vp.Disabled;
        vp.ViewportEntityHeader = header;
        // Only the header of the layout's first viewport gets a name; all later ones are left
        // empty.
        header.Name = i == 0 ? StringLookup.GetString( 13425 ) : string.Empty;
      }

      while ( Count > layout.Viewports.Count + 1 ) {
        // Remove superfluous headers. The first header is not
        // mirrored by a layout viewport, hence the offset of 1:
        RemoveAt( Count - 1 );
      }
    }

    [System.Runtime.CompilerServices.IndexerName( "abpq" )]
    public DxfViewportEntityHeader this[ string name ] {
      get {
        // A null or empty name never matches, so the unnamed headers cannot be found this way.
        if ( string.IsNullOrEmpty( name ) ) {
          return null;
        }

        // The first header found wins, because the scan runs in list order with a case-insensitive
        // invariant comparison.
        foreach ( var h in this ) {
          if ( string.Compare( h.Name, name, StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
            return h;
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Try to find the header that has the specified name.
    /// </summary>
    /// <param name="name">The name to lookup.</param>
    /// <param name="header">The found instance, if the return value is <c>true</c>,
    /// <c>null</c> otherwise.</param>
    /// <returns><c>True</c> if the lookup is successful; otherwise, <c>false</c>.</returns>
    public bool TryGetByName(string name, out DxfViewportEntityHeader header) {
      header = this[ name ];
      return header != null;
    }

    /// <summary>
    /// Get whether a header with the specified name exists in this instance.
    /// </summary>
    /// <param name="name">The name to lookup.</param>
    /// <returns><c>True</c> if the lookup is successful; otherwise, <c>false</c>.</returns>
    public bool ContainsName(string name) {
      return this[ name ] != null;
    }

    public ViewportHeaderCollection() : base(null) {}
  }
}
