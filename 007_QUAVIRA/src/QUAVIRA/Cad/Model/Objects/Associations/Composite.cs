/*
 * Holds a list of child constraints and serializes them as graph node ids after the inherited
 * constraint fields. Read resolves each id through the shared node reader, and Write emits the
 * count followed by each id.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.Model.Objects.Associations
{
	/// <summary>   A composite. </summary>

	public partial class GeomConstraint
	{
		/// <summary>   A composite. </summary>
		public class Composite : GeomConstraint
		{
			///<summary>   The acclass. </summary>
			internal new const string AcClassName = "AcCompositeConstraint";

			///<inheritdoc/>
			public override string AcClass => Composite.AcClassName;

			/// <summary>   The owned constraints. </summary>
			private List<GeomConstraint> ownedConstraints = new List<GeomConstraint>();

			/// <summary>   Gets the owned constraints. </summary>
			public List<GeomConstraint> OwnedConstraints
			{
				get { return ownedConstraints; }
			}

			///<inheritdoc/>
			internal override void Read(DxfReader r, ObjectBuilder b, Graph.NodeReader g)
			{
				base.Read(r, b, g);

				// The count comes before the ids; a count of zero or less reads no ids.
				int numberOwnedConstraints = r.ReadInt(90);
				for (int i = 0; i < numberOwnedConstraints; ++i)
				{
					uint id = r.ReadUInt(90);
					// A null from GetRef (id 0, an unresolved id or a wrong type) is still added.
					ownedConstraints.Add(g.GetRef<GeomConstraint>(r, b, id));
				}
			}

			///<inheritdoc/>
			internal override void Write(DxfWriter w)
			{
				base.Write(w);
				w.WriteValue(90, ownedConstraints.Count);
				foreach (var constraint in ownedConstraints)
				{
					// Null entries are written as id 0, so the number of ids still matches the
					// count written above.
					w.WriteValue(90, (int)(constraint?.Id ?? 0));
				}
			}
		}
	}
}
