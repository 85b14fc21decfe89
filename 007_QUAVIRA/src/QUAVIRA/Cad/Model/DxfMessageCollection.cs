using System.Collections.Generic;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The messages gathered while a drawing is read or checked.
	/// </summary>
	public class DxfMessageCollection : List<DxfMessage>
	{
	}
}
