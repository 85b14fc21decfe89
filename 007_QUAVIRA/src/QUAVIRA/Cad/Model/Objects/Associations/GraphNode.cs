using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A graph node. </summary>

	public class GraphNode
	{
		/// <summary>   The graph. </summary>
		private Graph graph;

		/// <summary>   Gets the AcClass Name of this result. </summary>
		public virtual string AcClass
		{
			get { return "AcGraphNode"; }
		}

		/// <summary>   True to unknown 1. </summary>
		private bool unknown1;

		/// <summary>   Gets or sets a value indicating whether the unknown 1. </summary>
		public bool Unknown1
		{
			get { return unknown1; }
			set { unknown1 = value; }
		}

		private uint id;

		/// <summary>   Gets or sets the identifier. </summary>
		public uint Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>   Gets or sets the owning graph. </summary>
		internal Graph Graph
		{
			get { return graph; }
			set { graph = value; }
		}

		/// <summary>   The connected nodes. </summary>
		private List<GraphNode> connectedNodes = new List<GraphNode>();

		/// <summary>   Gets the connected nodes. </summary>
		public List<GraphNode> ConnectedNodes
		{
			get { return connectedNodes; }
		}

		/// <summary>   True to unknown 2. </summary>
		private byte unknown2;

		/// <summary>   Gets or sets the unknown 2. </summary>
		public byte Unknown2
		{
			get { return unknown2; }
			set { unknown2 = value; }
		}

		///<inheritdoc/>
		internal virtual void Read(DwgReader r, ObjectBuilder b, Graph.NodeReader g)
		{ }

		///<inheritdoc/>
		internal virtual void Write(DwgWriter w)
		{ }

		///<inheritdoc/>
		internal virtual void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
		{
			uint id90 = r.ReadUInt(90);
			// Each node repeats its own id at the start; a mismatch stops the read with an
			// exception instead of a logged message.
			if (this.id != id90)
				throw new Exception($"Reader Error: GraphNode.Handle [{this.id}] doesn't match [{id90}] referenced in REACTORS");
			int numberConnections = r.ReadInt(90);
			for (int i = 0; i < numberConnections; ++i)
			{
				uint idConnection = r.ReadUInt(90);
				// Unresolved connections are dropped, so after reading the list can be shorter
				// than the count in the file.
				var node = g.GetRef<GraphNode>(r, b, idConnection);
				if (node != null)
				{
					this.connectedNodes.Add(node);
				}
			}
			// Group 70 is read as a short and cut down to a byte, so values outside 0 to 255 wrap.
			this.unknown2 = (byte)r.ReadShort(70);
		}

		///<inheritdoc/>
		internal virtual void Write(DxfWriter w)
		{
			w.WriteValue(90, (int)id);
			w.WriteValue(90, this.connectedNodes.Count);
			foreach (var connection in this.connectedNodes)
			{
				// Null entries are written as id 0, which the reader later drops as an unresolved
				// reference.
				w.WriteValue(90, (int)(connection?.Id ?? 0));
			}
			w.WriteValue(70, (short)unknown2);
		}
	}
}
