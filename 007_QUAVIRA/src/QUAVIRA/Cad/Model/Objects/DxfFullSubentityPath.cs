using System;
using System.Collections.Generic;

using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;


namespace QUAVIRA.Cad.Model.Objects
{
    /// <summary>
    /// Represents a full sub-entity path, consisting of a sequence of references to
    /// parent entities, a subentity type and a graphics system marker.
    /// </summary>
    public class DxfFullSubentityPath : IGraphCloneable
    {
        /// <summary>
        /// Reads the layout WritePath produces. A path with no references is stored as a lone zero
        /// count, with no type, marker or xref fields after it.
        /// </summary>
        internal void ReadPath( DwgEntityReader reader, HandledObjectBuilder builder )
        {
            int nrRefs = reader.CurrentStream.ReadBitLong();
            if ( nrRefs > 0 ) {
                for ( int i = 0; i < nrRefs; i++ )
                    reader.Context.AddReferenceResolution( reader.ReadHandleReference(), ( DxfObjectReference obj ) =>
                    {
                        Subentities.Add( obj );
                    } );
                SubentType = (SubentType)reader.CurrentStream.ReadBitLong();
                GraphicsSystemMarker = reader.CurrentStream.ReadBitLong();
                int nrXrefs = reader.CurrentStream.ReadBitLong();
                for ( int i = 0; i < nrXrefs; i++ ) {
                    Xrefs.Add( reader.CurrentStream.ReadString() );
                }
            }
        }

        internal void WritePath( DwgEntityWriter writer )
        {
            // The field order here must stay in step with ReadPath. A count of zero ends the
            // record, so with no references the type, marker and xrefs are not written and are
            // lost on a round trip.
            writer.RecordWriter.WriteBitLong( Subentities.Count );
            if ( Subentities.Count > 0 ) {
                foreach ( DxfObjectReference subentity in Subentities ) {
                    writer.RecordWriter.WriteSoftPointerReference( subentity.Value );
                }
                writer.RecordWriter.WriteBitLong( (int)SubentType );
                writer.RecordWriter.WriteBitLong( GraphicsSystemMarker );
                writer.RecordWriter.WriteBitLong( Xrefs.Count );
                foreach ( string xref in Xrefs ) {
                    writer.RecordWriter.WriteString( xref );
                }
            }
        }

        /// <summary>
        /// Gets or sets the sub-entity type.
        /// </summary>
        public SubentType SubentType { get; set; }

        /// <summary>
        /// Gets or sets the graphics system marker index for the sub-entity.
        /// </summary>
        public int GraphicsSystemMarker { get; set; }

        /// <summary>
        /// Gets the references to parent entities forming the nested path.
        /// </summary>
        public List<DxfObjectReference> Subentities { get; } = new List<DxfObjectReference>();

        /// <summary>
        /// Gets the list of xrefs.
        /// </summary>
        public List<string> Xrefs { get; } = new List<string>();

        public IGraphCloneable Clone( CloneContext cloneContext )
        {
            // A path reached twice during one document copy maps to a single clone.
            DxfFullSubentityPath clone = (DxfFullSubentityPath)cloneContext.GetExistingClone( this );
            if ( clone == null ) {
                clone = new DxfFullSubentityPath();
                // The clone is registered before its references are cloned, so a cycle back to
                // this path finds the existing clone instead of recursing.
                cloneContext.RegisterClone( this, clone );
                foreach ( DxfObjectReference obj in Subentities ) {
                    clone.Subentities.Add( (DxfObjectReference)cloneContext.Clone( obj ) );
                }
                clone.SubentType = SubentType;
                clone.GraphicsSystemMarker = GraphicsSystemMarker;
                foreach ( string xref in Xrefs )
                    clone.Xrefs.Add( xref );
            }
            return clone;
        }
    }
}
