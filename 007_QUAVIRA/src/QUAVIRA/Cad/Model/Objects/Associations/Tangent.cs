using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A tangent. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A tangent. </summary>
		public class Tangent : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcTangentConstraint";

			///<inheritdoc/>
			public override string AcClass => Tangent.AcClassName;
		}
	}
}
