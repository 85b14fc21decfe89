namespace QUAVIRA.Cad.Model.Acis {
	/// <summary>
	/// SAT version numbers as files store them: 7.0 is 700, 212.0 is 21200.
	/// </summary>
	internal static class AcisVersionUtil {
		public static int ToVersionNumber( int major, int minor ) {
			return major * 100 + minor;
		}
	}
}
