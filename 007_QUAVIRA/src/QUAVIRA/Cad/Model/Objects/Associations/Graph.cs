using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A graph. </summary>

	public class Graph
	{
		internal class NodeReader
		{
			public Dictionary<uint, GraphNode> GraphNodes
			{
				get { return this.graphNodes; }
			}

			///<inheritdoc/>
			public void Read(DxfReader r)
			{ }

			///<summary>   Get the node from the reference. </summary>
			/// 
			/// <typeparam name="T0">   Type of the 0 type. </typeparam>
			/// <param name="r">    The ObjectReader to process. </param>
			/// <param name="b">    The ObjectBuilder to process. </param>
			/// <param name="id">   The identifier. </param>
			/// 
			/// <returns>   The node from reference. </returns>

			public T0 GetRef<T0>(DxfReader r, ObjectBuilder b, uint id)
				where T0 : GraphNode
			{
				T0 result = default;
				// Zero is the null reference, so it returns default and logs nothing.
				if (id == 0)
				{
					return result;
				}
				if (this.graphNodes.TryGetValue(id, out GraphNode node))
				{
					result = node as T0;
					// A node of the wrong type is logged and null is returned; a node stored as
					// null is returned as null without a message.
					if (result == null && node != null)
					{
						r.Messages.Add(new DxfMessage(DxfStatus.WrongType, Severity.Error, "Reference ", typeof(T0), " is not a ", node.GetType()));
					}
				}
				else
				{
					// Unknown ids are logged as errors, not thrown, so reading carries on with a
					// null reference.
					r.Messages.Add(new DxfMessage(DxfStatus.UnresolvedGraphNodeReference, Severity.Error, "GraphNode with handle ", b.AsObject.Handle, " could not find reference to ", id));
				}
				return result;
			}

			/// <summary>   The graph nodes. </summary>
			private Dictionary<uint, GraphNode> graphNodes = new Dictionary<uint, GraphNode>();
		}
	}
}
