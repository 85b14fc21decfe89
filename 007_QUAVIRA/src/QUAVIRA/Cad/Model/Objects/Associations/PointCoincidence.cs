using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A point coincidence. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A point coincidence. </summary>
		public class PointCoincidence : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcPointCoincidenceConstraint";

			///<inheritdoc/>
			public override string AcClass => PointCoincidence.AcClassName;
		}
	}
}
