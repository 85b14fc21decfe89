using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A normal. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A normal. </summary>
		public class Normal : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcNormalConstraint";

			///<inheritdoc/>
			public override string AcClass => Normal.AcClassName;
		}
	}
}
