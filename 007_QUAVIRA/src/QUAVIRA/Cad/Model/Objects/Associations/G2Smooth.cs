using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A g 2 smooth. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A g 2 smooth. </summary>
		public class G2Smooth : GeomConstraint.Composite
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcG2SmoothConstraint";

			///<inheritdoc/>
			public override string AcClass => G2Smooth.AcClassName;
		}
	}
}
