using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An equal length. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An equal length. </summary>
		public class EqualLength : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcEqualLengthConstraint";

			///<inheritdoc/>
			public override string AcClass => EqualLength.AcClassName;
		}
	}
}
