using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A parallel. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A parallel. </summary>
		public class Parallel : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcParallelConstraint";

			///<inheritdoc/>
			public override string AcClass => Parallel.AcClassName;
		}
	}
}
