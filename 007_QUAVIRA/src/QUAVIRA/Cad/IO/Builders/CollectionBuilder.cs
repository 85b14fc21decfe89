using System.Collections.Generic;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Builders
{
	/// <summary>
	/// Builder for a control object read from a DWG file, holding the handles of the objects it
	/// lists.
	/// </summary>
	internal class CollectionBuilder : HandledObjectBuilder
	{
		private readonly List<ulong> handles_ = new List<ulong>();

		public CollectionBuilder( DxfHandledObject instance )
			: base( instance )
		{
		}

		public List<ulong> Handles => handles_;
	}
}
