using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Law;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.SubSurfaces
{
    /// <summary>
    /// Sat primitive for law_spl_sur.
    /// </summary>
    public class SatLawSplineSurfacePrimitive : SatSubSurfacePrimitive
    {
        private SatLawDefinition law = new SatLawDefinition();
        private SatLawDefinition[] laws;

        /// <summary>
        /// Tag name of an older variant of this entity.
        /// </summary>
        public const string OldTagName = "lawsur";

        /// <summary>
        /// The tag name of the entity.
        /// </summary>
        public const string TagName = "law_spl_sur";

        /// <summary>
        /// Gets the tag name (possibly with indexes) to use for this entity for the specified sat version. 
        /// Implementation must override this method is they don't want to simply return GetType().Name with
        /// "Sat" removed and the first letter lowercased and do are not relying on the sat version. Overrides
        /// require the override keyword, since this method is already defined as virtual in SatEntity.
        /// </summary>
        /// <param name="version">The sat version to write to.</param>
        public override string GetTag( int version )
        {
            return TagName;
        }

        /// <summary>
        /// Before 5.0 gate 48 the file stores the two parameter intervals as four bare numbers (u
        /// start, u end, v start, v end) ahead of the laws.
        /// </summary>
        internal override void ReadContent( SatReaderBase a )
        {
            if ( a.Version < AcisFormat.AcisVersion5_0_Gate48 )
            {
                double v1 = a.ReadDouble();
                double v2 = a.ReadDouble();
                intervalInUDirection = new BasicSatInterval( v1, v2 );
                v1 = a.ReadDouble();
                v2 = a.ReadDouble();
                intervalInVDirection = new BasicSatInterval( v1, v2 );
            }
            // One main law is followed by a counted list of further laws; a count of zero gives an
            // empty array.
            law.ReadFrom( a );
            int numLaws = a.ReadInt();
            laws = new SatLawDefinition[ numLaws ];
            for ( int index = 0; index < numLaws; index++ )
            {
                laws[ index ] = new SatLawDefinition();
                laws[ index ].ReadFrom( a );
            }
            ReadApproximation( a );
        }

        internal override void WriteContent( SatWriterBase a )
        {
            // Write uses the same version gate and the same four numbers as ReadContent.
            if ( a.Version < AcisFormat.AcisVersion5_0_Gate48 )
            {
                a.WriteDouble( intervalInUDirection.Start );
                a.WriteDouble( intervalInUDirection.End );
                a.WriteDouble( intervalInVDirection.Start );
                a.WriteDouble( intervalInVDirection.End );
                a.WriteNewLine();
            }
            law.WriteTo( a );
            int numLaws = laws.Length;
            a.WriteInt( numLaws );
            for ( int index = 0; index < numLaws; index++ )
            {
                laws[ index ].WriteTo( a );
            }
            WriteApproximation( a );
        }

        internal override int ReadSpecialIndex( SatReaderBase a )
        {
            return 20900;
        }
    }
}
