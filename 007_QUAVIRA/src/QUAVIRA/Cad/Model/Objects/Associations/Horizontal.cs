using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   Horizontal. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An horizontal.  </summary>
		public class Horizontal : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcHorizontalConstraint";

			///<inheritdoc/>
			public override string AcClass => Horizontal.AcClassName;
		}
	}
}
