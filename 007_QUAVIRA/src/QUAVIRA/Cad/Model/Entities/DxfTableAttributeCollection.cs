using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Collection of <see cref="T:QUAVIRA.Cad.Model.Entities.DxfTableAttribute"/>.
	/// </summary>
	public class DxfTableAttributeCollection : List<DxfTableAttribute>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DxfTableAttributeCollection()
		{
		}
	}
}
