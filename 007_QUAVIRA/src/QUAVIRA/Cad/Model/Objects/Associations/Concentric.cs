using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A concentric. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A concentric. </summary>
		public class Concentric : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcConcentricConstraint";

			///<inheritdoc/>
			public override string AcClass => Concentric.AcClassName;
		}
	}
}
