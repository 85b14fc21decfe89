using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A mid point. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A mid point. </summary>
		public class MidPoint : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcMidPointConstraint";

			///<inheritdoc/>
			public override string AcClass => MidPoint.AcClassName;
		}
	}
}
