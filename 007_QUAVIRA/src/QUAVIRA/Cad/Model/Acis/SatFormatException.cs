using System;

namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// SAT data that can't be read or written as it stands.
	/// </summary>
	public class SatFormatException : Exception {
		public SatFormatException( string message ) : base( message ) {
		}

		public SatFormatException( string message, Exception innerException ) : base( message, innerException ) {
		}
	}

	/// <summary>
	/// SAT text that ends before the value being read.
	/// </summary>
	public class SatEndOfDataException : SatFormatException {
		public SatEndOfDataException() : base( "Unexpected end of SAT data." ) {
		}
	}
}
