using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An equal radius. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An equal radius. </summary>
		public class EqualRadius : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcEqualRadiusConstraint";

			///<inheritdoc/>
			public override string AcClass => EqualRadius.AcClassName;
		}
	}
}
