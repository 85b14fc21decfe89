using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A center point. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A center point. </summary>
		public class CenterPoint : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcCenterPointConstraint";

			///<inheritdoc/>
			public override string AcClass => CenterPoint.AcClassName;
		}
	}
}
