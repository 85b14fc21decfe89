using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A fixed. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A fixed. </summary>
		public class Fixed : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcFixedConstraint";

			///<inheritdoc/>
			public override string AcClass => Fixed.AcClassName;
		}
	}
}
