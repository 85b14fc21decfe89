using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An equal help parameter. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An equal help parameter. </summary>
		public class EqualHelpParameter : GeomConstraint
		{
			internal new const string AcClassName = "AcEqualHelpParameterConstraint";

			///<inheritdoc/>
			public override string AcClass => EqualHelpParameter.AcClassName;

			/// <summary>
			/// Neither field is read or written here, so neither survives a round trip.
			/// </summary>
			private HelpParameter helpParameter1;
			private HelpParameter helpParameter2;
		}
	}
}
