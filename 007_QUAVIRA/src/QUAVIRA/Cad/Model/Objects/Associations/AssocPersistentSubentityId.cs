/*
 * Reads and writes persistent subentity ids in two forms. In the DWG binary form the concrete
 * nested type is chosen by a numeric type code, and in the DXF tag form it is chosen by a class
 * name string. Each Create reads that selector first, builds an empty instance through
 * CreateInstance, then calls the virtual Read for the rest. Each Write emits the selector through
 * the base method before the subclass appends its fields. Every subclass therefore reads its
 * fields in the same order it writes them.
 */
using System;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects.Associations;

/// <summary>
/// Defines a subentity id.
/// </summary>
public abstract partial class AssocPersistentSubentityId {
    /// <summary>
    /// Initializes a new instance of the <see cref="AssocPersistentSubentityId"/> class.
    /// Constructor.
    /// </summary>
    protected AssocPersistentSubentityId() {
    }

    /// <summary>
    /// Nested types declare their own constant with this name, and CreateInstance(string) switches
    /// on those, not on this one.
    /// </summary>
    internal const string EntityClassName = "AcDbAssocPersSubentId";

    /// <summary>
    /// Returns the type code of the subentity id class.
    /// </summary>
    internal abstract int SubentityIdTypeCode
    {
        get;
    }

    /// <summary>
    /// Written as DXF group 1 and matched by CreateInstance(string) on read; each nested type
    /// overrides it with its own name.
    /// </summary>
    internal virtual string SubentityIdClassName
    {
        get { return EntityClassName; }
    }

    /// <summary>
    /// Maps a DWG type code to a new empty instance: 0 gives SingleEdge, 3 gives Edge, and any
    /// other code throws.
    /// </summary>
    internal static AssocPersistentSubentityId CreateInstance( int typeCode )
    {
        AssocPersistentSubentityId result = null;
        switch( typeCode ) {
            case 0:
                result = new SingleEdge();
                break;
            case 3:
                result = new Edge();
                break;
            default:
                throw new Exception( string.Format( "Type code '{0}' not recognized for subentity id typw.", typeCode ) );
        }
        return result;
    }

    /// <summary>
    /// Maps a DXF class name to a new empty instance. The three nested class names are accepted,
    /// while any other string, including this base class's own name or null, reaches default and
    /// throws.
    /// </summary>
    internal static AssocPersistentSubentityId CreateInstance( string className )
    {
        AssocPersistentSubentityId result = null;
        switch( className ) {
            case Edge.EntityClassName:
                result = new Edge();
                break;
            case Simple.EntityClassName:
                result = new Simple();
                break;
            case SingleEdge.EntityClassName:
                result = new SingleEdge();
                break;
            default:
                throw new Exception( "Class name '" + className + "' not recognized for subentity id typw." );
        }
        return result;
    }

    /// <summary>
    /// The type code comes first in the stream, mirroring Write(DwgEntityWriter). For example, a
    /// leading 3 yields an Edge whose Read then consumes its four fields.
    /// </summary>
    internal static AssocPersistentSubentityId Create( DwgEntityReader reader ) {
        var typeCode = reader.CurrentStream.ReadBitLong();
        var result = CreateInstance( typeCode );
        result.Read( reader );
        return result;
    }

    /// <summary>
    /// Reads nothing because Create has already consumed the type code.
    /// </summary>
    internal virtual void Read( DwgEntityReader reader ) { }

    /// <summary>
    /// Overrides call this first so the type code precedes their own fields, as Create expects.
    /// </summary>
    internal virtual void Write( DwgEntityWriter writer ) {
        writer.RecordWriter.WriteBitLong( SubentityIdTypeCode );
    }

    /// <summary>
    /// Group 1 holds the class name; the created instance then reads its own groups from the same
    /// reader.
    /// </summary>
    internal static AssocPersistentSubentityId Create( IO.DxfReader reader )
    {
        string className = reader.ReadString( 1 );
        AssocPersistentSubentityId result = CreateInstance( className );
        result.Read( reader );
        return result;
    }

    /// <summary>
    /// Reads nothing because Create has already consumed group 1.
    /// </summary>
    internal virtual void Read( IO.DxfReader reader ) { }

    /// <summary>
    /// Group 1 with the class name is the DXF counterpart of the DWG type code.
    /// </summary>
    internal virtual void Write( IO.DxfWriter writer )
    {
        writer.WriteValue( 1, SubentityIdClassName );
    }

    /// <summary>
    /// Describes a simple subentity id.
    /// </summary>
    public class Simple : AssocPersistentSubentityId {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Simple() {
        }

        internal const string EntityClassName = "AcDbAssocSimplePersSubentId";

        private SubEntityId _subEntId;

        internal override string SubentityIdClassName
        {
            get { return EntityClassName; }
        }

        internal override int SubentityIdTypeCode
        {
            get { throw new NotImplementedException( "Type code not yet known for simple subentity id type." ); }
        }

        internal override void Read( DwgEntityReader reader ) {
            base.Read( reader );
        }

        internal override void Write( DwgEntityWriter writer ) {
            base.Write( writer );
        }

        internal override void Read( IO.DxfReader reader )
        {
            base.Read( reader );
        }

        internal override void Write( IO.DxfWriter writer )
        {
            base.Write( writer );
        }
    }

    /// <summary>
    /// Describes a single edge.
    /// </summary>
    public class SingleEdge : AssocPersistentSubentityId {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SingleEdge() {
        }

        internal const string EntityClassName = "AcDbAssocSingleEdgePersSubentId";

        /// <summary>
        /// Stored as a single bit in DWG and as group 290 in DXF.
        /// </summary>
        private bool _isStart;

        internal override string SubentityIdClassName
        {
            get { return EntityClassName; }
        }

        internal override int SubentityIdTypeCode
        {
            get { return 0; }
        }

        internal override void Read( DwgEntityReader reader ) {
            base.Read( reader );
            // Read after the base so the order matches Write: type code, then this bit.
            _isStart = reader.CurrentStream.ReadBit();
        }

        internal override void Write( DwgEntityWriter writer ) {
            base.Write( writer );
            writer.RecordWriter.WriteBit( _isStart );
        }

        internal override void Read( IO.DxfReader reader )
        {
            base.Read( reader );
            _isStart = reader.ReadBool( 290 );
        }

        internal override void Write( IO.DxfWriter writer )
        {
            base.Write( writer );
            writer.WriteValue( 290, _isStart );
        }
    }

    /// <summary>
    /// Describes an edge.
    /// </summary>
    public class Edge : AssocPersistentSubentityId {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Edge() {
        }

        /// <summary>
        /// Same string as the one SubentityIdClassName returns below.
        /// </summary>
        internal const string EntityClassName = "AcDbAssocEdgePersSubentId";

        /// <summary>
        /// Stored as a bit short in DWG, but as an int under group 90 in DXF and narrowed back to
        /// short on read.
        /// </summary>
        private short _unknown_90;
        private int _unknown_90_2;
        private int _unknown_90_3;
        private bool _unknown_290;

        internal override string SubentityIdClassName
        {
            get { return "AcDbAssocEdgePersSubentId"; }
        }

        internal override int SubentityIdTypeCode
        {
            get { return 3; }
        }

        internal override void Read( DwgEntityReader reader ) {
            base.Read( reader );
            // Order must match Write: bit short, two bit longs, then one bit.
            var dwgReader = reader.CurrentStream;
            _unknown_90 = dwgReader.ReadBitShort();
            _unknown_90_2 = dwgReader.ReadBitLong();
            _unknown_90_3 = dwgReader.ReadBitLong();
            _unknown_290 = dwgReader.ReadBit();
        }

        internal override void Write( DwgEntityWriter writer ) {
            base.Write( writer );
            var dwgWriter = writer.RecordWriter;
            dwgWriter.WriteBitShort( _unknown_90 );
            dwgWriter.WriteBitLong( _unknown_90_2 );
            dwgWriter.WriteBitLong( _unknown_90_3 );
            dwgWriter.WriteBit( _unknown_290 );
        }

        internal override void Read( IO.DxfReader reader )
        {
            base.Read( reader );
            // Three group-90 values come in a row, so only their order tells them apart. The cast
            // keeps just the low 16 bits of the first.
            _unknown_90 = (short)reader.ReadInt( 90 );
            _unknown_90_2 = reader.ReadInt(90);
            _unknown_90_3 = reader.ReadInt(90);
            _unknown_290 = reader.ReadBool( 290 );
        }

        internal override void Write( IO.DxfWriter writer )
        {
            base.Write( writer );
            // Same three group-90 values and then group 290, in the order Read(DxfReader) expects
            // them.
            writer.WriteValue( 90, _unknown_90 );
            writer.WriteValue( 90, _unknown_90_2 );
            writer.WriteValue( 90, _unknown_90_3 );
            writer.WriteValue( 290, _unknown_290 );
        }
    }
}
