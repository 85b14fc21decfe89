using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A colinear. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A colinear. </summary>
		public class Colinear : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcColinearConstraint";

			///<inheritdoc/>
			public override string AcClass => Colinear.AcClassName;
		}
	}
}
