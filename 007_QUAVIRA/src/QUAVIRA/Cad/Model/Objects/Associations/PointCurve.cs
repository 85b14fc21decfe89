using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A point curve. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A point curve. </summary>
		public class PointCurve : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcPointCurveConstraint";

			///<inheritdoc/>
			public override string AcClass => PointCurve.AcClassName;
		}
	}
}
