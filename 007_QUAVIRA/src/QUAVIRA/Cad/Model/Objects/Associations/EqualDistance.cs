using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   An equal distance. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   An equal distance. </summary>
		public class EqualDistance : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcEqualDistanceConstraint";

			///<inheritdoc/>
			public override string AcClass => EqualDistance.AcClassName;
		}
	}
}
