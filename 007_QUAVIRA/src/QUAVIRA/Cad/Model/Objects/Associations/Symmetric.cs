using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A symmetric. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A symmetric. </summary>
		public class Symmetric : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcSymmetricConstraint";

			///<inheritdoc/>
			public override string AcClass => Symmetric.AcClassName;
		}
	}
}
