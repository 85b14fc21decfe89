using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A distance. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A distance. </summary>
		public class Distance : GeomConstraint.Explicit
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcDistanceConstraint";

			///<summary>   The direction. </summary>
			private QUAVIRA.Math.Vector3D direction;

			///<summary>   Gets or sets the direction. </summary>
			public QUAVIRA.Math.Vector3D Direction
			{
				get { return direction; }
				set { direction = value; }
			}

			///<summary>   The constrained line graph node identifier. </summary>
			private uint constrainedLineGraphNodeId;

			///<summary>   Gets or sets the identifier of the constrained line graph node. </summary>
			public uint ConstrainedLineGraphNodeId
			{
				get { return constrainedLineGraphNodeId; }
				set { constrainedLineGraphNodeId = value; }
			}

			/// <summary>   Type of the direction. </summary>
			private DirectionType directionType;

			/// <summary>   Gets or sets the type of the direction. </summary>
			/// 
			/// <remarks>
			///  Not directed - 0 
			///  Fixed direction - 1 
			///  - PERP TO LINE - 2 
			/// - PARALLEL - 3.
			/// </remarks>

			public DirectionType DirectionType
			{
				get { return directionType; }
				set { directionType = value; }
			}
			
			/// <summary>   The constrained line. </summary>
			private GraphNode constrainedLine;

			/// <summary>   Gets or sets the constrained line. </summary>
			public GraphNode ConstrainedLine
			{
				get { return constrainedLine; }
				set { constrainedLine = value; }
			}

			///<inheritdoc/>
			public override string AcClass => Distance.AcClassName;

			///<inheritdoc/>
			internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
			{
				base.Read(r, b, g);
				// The direction type is read before the point because it decides whether a line
				// reference follows.
				this.directionType = (DirectionType)r.ReadByte(280);
				this.direction = r.ReadVector3D(10);
				if (directionType == DirectionType.PerpendicularToLine
					|| this.directionType == DirectionType.ParallelToLine)
				{
					uint linegraphnodeseqend = r.ReadUInt(90);
					// The reference is resolved through the graph now; ConstrainedLineGraphNodeId
					// is not set by this read.
					this.constrainedLine = g.GetRef<GraphNode>(r, b, linegraphnodeseqend);
				}
			}

			///<inheritdoc/>
			internal override void Write(DxfWriter w)
			{
				base.Write(w);
				w.WriteValue(280, (byte)this.directionType);
				w.WriteValue(10, this.direction);
				// This condition must match the reader, or the writer would emit a group the
				// reader does not expect, or leave one out.
				if (directionType == DirectionType.PerpendicularToLine
					|| this.directionType == DirectionType.ParallelToLine)
				{
					// A missing line is written as 0, which reads back as null.
					w.WriteValue(90, (int)(this.constrainedLine?.Id ?? 0));
				}
			}
		}
	}
}
