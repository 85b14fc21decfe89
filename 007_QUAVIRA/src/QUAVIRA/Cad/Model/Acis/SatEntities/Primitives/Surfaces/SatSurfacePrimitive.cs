using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Surfaces {
	/// <summary>
	/// The geometry of a surface. A surface entity reads it without a tag; inside other data it is
	/// written as its tag followed by its parameters.
	/// </summary>
	public class SatSurfacePrimitive : ITagged {
		private static readonly Dictionary<string, Func<SatSurfacePrimitive>> creators_ =
			new Dictionary<string, Func<SatSurfacePrimitive>> {
				{ SatPlanePrimitive.TagName, () => new SatPlanePrimitive() },
				{ SatConePrimitive.TagName, () => new SatConePrimitive() },
				{ SatSpherePrimitive.TagName, () => new SatSpherePrimitive() },
				{ SatTorusPrimitive.TagName, () => new SatTorusPrimitive() },
				{ SatSplinePrimitive.TagName, () => new SatSplinePrimitive() },
				{ SatNullSurfacePrimitive.TagName, () => new SatNullSurfacePrimitive() },
			};

		private BasicSatInterval uRange_ = new BasicSatInterval( double.NegativeInfinity, double.PositiveInfinity );
		private BasicSatInterval vRange_ = new BasicSatInterval( double.NegativeInfinity, double.PositiveInfinity );

		public virtual string GetTag( int version ) {
			return string.Empty;
		}

		/// <summary>
		/// Reads the tag and then the parameters of the surface it names; an unknown tag throws.
		/// </summary>
		internal static SatSurfacePrimitive ReadSurface( SatReaderBase reader ) {
			string tag = reader.ReadIdentifier();
			Func<SatSurfacePrimitive> create;
			if ( tag == null || !creators_.TryGetValue( tag, out create ) ) {
				throw new SatFormatException( "Unknown surface primitive: " + tag );
			}
			SatSurfacePrimitive surface = create();
			surface.ReadParameters( reader );
			return surface;
		}

		internal static void WriteSurface( SatWriterBase writer, SatSurfacePrimitive surface ) {
			writer.WriteIdentifier( surface.GetTag( writer.Version ) );
			surface.WriteParameters( writer );
		}

		/// <summary>
		/// The parameters common to all surfaces, after those of the kind: the u and v ranges,
		/// stored from the version that gives curves their interval.
		/// </summary>
		internal virtual void ReadParameters( SatReaderBase reader ) {
			if ( reader.Version >= AcisFormat.AcisVersion1_6_Gate16 ) {
				uRange_ = new BasicSatInterval( reader );
				vRange_ = new BasicSatInterval( reader );
			}
		}

		internal virtual void WriteParameters( SatWriterBase writer ) {
			if ( writer.Version >= AcisFormat.AcisVersion1_6_Gate16 ) {
				uRange_.WriteInterval( writer );
				vRange_.WriteInterval( writer );
			}
		}
	}
}
