using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A perpendicular. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A perpendicular. </summary>
		public class Perpendicular : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcPerpendicularConstraint";

			///<inheritdoc/>
			public override string AcClass => Perpendicular.AcClassName;
		}
	}
}
