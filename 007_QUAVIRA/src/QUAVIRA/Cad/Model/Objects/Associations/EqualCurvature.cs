using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An equal curvature. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An equal curvature. </summary>
		public class EqualCurvature : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcEqualCurvatureConstraint";

			///<inheritdoc/>
			public override string AcClass => EqualCurvature.AcClassName;
		}
	}
}
