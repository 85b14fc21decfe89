using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A vertical. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A vertical. </summary>
		public class Vertical : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcVerticalConstraint";

			///<inheritdoc/>
			public override string AcClass => Vertical.AcClassName;
		}
	}
}
