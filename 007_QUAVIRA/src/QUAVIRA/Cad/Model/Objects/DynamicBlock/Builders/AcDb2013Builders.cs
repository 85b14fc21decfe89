/*
 * Resolves the raw handles that dynamic-block objects carry after reading into object references.
 * Each builder holds ulong handles set during reading. In ResolveReferences it first runs the base
 * resolution, then looks each handle up through the reader and writes the found objects onto its
 * AsObject. PolarStretchActionBuilder and StretchActionBuilder inherit from
 * AttachedEntitiesBuilder, so attached entities are resolved before their own lists. When a
 * reference stays unresolved, several builders pass the owning eval graph to
 * DynamicBlockHelpers.RemoveUnresolvedEntries; DynamicBlockBuilder and PolarStretchActionBuilder
 * throw on some misses, and VisibilityParameterBuilder also logs reader messages.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Cad.Model.Objects.DynamicBlock.Utils;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock.Builders
{
	/// <summary>
	/// Resolves a block action's attached-entity handles; the derived action builders run this
	/// first through base.ResolveReferences.
	/// </summary>
	internal class AttachedEntitiesBuilder : EvalGraphExpressionBinder
	{
		private ulong[] attachedHandles;

		public ulong[] AttachedHandles
		{
			get
			{
				return attachedHandles;
			}
			set
			{
				attachedHandles = value;
			}
		}

		public AttachedEntitiesBuilder(DxfBlockAction dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfBlockAction val = AsObject as DxfBlockAction;
			if (val != null)
			{
				// A null or empty handle array clears AttachedEntities rather than leaving an
				// empty collection, so later code sees null for "no attached entities".
				if (attachedHandles == null || attachedHandles.Length == 0)
				{
					val.AttachedEntities = null;
				}
				else
				{
					// Capacity is the handle count, and each lookup result is added in handle
					// order as returned; the scan below then checks the collection for null
					// entries.
					val.AttachedEntities = new DxfHandledObjectCollection<DxfHandledObject>(attachedHandles.Length, null);
					for (int i = 0; i < attachedHandles.Length; i++)
					{
						val.AttachedEntities.Add(documentBuilder.FindObjectByHandle(attachedHandles[i]));
					}
				}
				// Example: handles {A, B} where B is not found leave a null second entry; the scan
				// meets it, calls RemoveUnresolvedEntries once on the owning eval graph and
				// returns.
				if (val.AttachedEntities != null)
				{
					foreach (DxfHandledObject current in val.AttachedEntities)
					{
						if (current == null)
						{
							DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
							return;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Binds a constraint parameter's dependency handle; unlike the other builders it takes no
	/// removal step when the lookup finds nothing.
	/// </summary>
	internal class ConstraintParameterBuilder : EvalGraphExpressionBinder
	{
		private ulong dependencyHandle;

		public ulong DependencyHandle
		{
			get
			{
				return dependencyHandle;
			}
			set
			{
				dependencyHandle = value;
			}
		}

		public ConstraintParameterBuilder(DxfBlockConstraintParameter dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfBlockConstraintParameter val = AsObject as DxfBlockConstraintParameter;
			if (val != null)
			{
				val.Dependency = documentBuilder.FindObjectByHandle(DependencyHandle);
			}
		}
	}
	/// <summary>
	/// Adds rotate-selection and stretch-entity lists on top of the attached entities resolved by
	/// the base class.
	/// </summary>
	internal class PolarStretchActionBuilder : AttachedEntitiesBuilder
	{
		private ulong[] rotateSelectionHandles;

		private ulong[] stretchEntityHandles;

		public ulong[] RotateSelectionHandles
		{
			get
			{
				return rotateSelectionHandles;
			}
			set
			{
				rotateSelectionHandles = value;
			}
		}

		public ulong[] StretchEntityHandles
		{
			get
			{
				return stretchEntityHandles;
			}
			set
			{
				stretchEntityHandles = value;
			}
		}

		public PolarStretchActionBuilder(DxfBlockPolarStretchAction dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfBlockPolarStretchAction val = AsObject as DxfBlockPolarStretchAction;
			if (val == null)
			{
				return;
			}
			if (rotateSelectionHandles == null || rotateSelectionHandles.Length == 0)
			{
				val.RotateSelection = null;
			}
			else
			{
				// Each rotate-selection handle must resolve; the first miss throws, leaving the
				// collection partly filled.
				val.RotateSelection = new DxfHandledObjectCollection<DxfHandledObject>(rotateSelectionHandles.Length, null);
				for (int i = 0; i < rotateSelectionHandles.Length; i++)
				{
					val.RotateSelection.Add(documentBuilder.FindObjectByHandle(rotateSelectionHandles[i]));
					if (val.RotateSelection[i] == null)
					{
						throw new Exception(StringLookup.GetString(16579));
					}
				}
			}
			if (stretchEntityHandles == null || stretchEntityHandles.Length == 0)
			{
				val.StretchEntities = null;
			}
			else
			{
				// Stretch entries are not created here: StretchEntities must already hold an
				// element for each handle, and each element's Entity is filled by index.
				for (int j = 0; j < stretchEntityHandles.Length; j++)
				{
					val.StretchEntities[j].Entity = documentBuilder.FindObjectByHandle(stretchEntityHandles[j]);
					if (val.StretchEntities[j].Entity == null)
					{
						throw new Exception(StringLookup.GetString(16579));
					}
				}
			}
			if (val.RotateSelection != null)
			{
				foreach (DxfHandledObject current in val.RotateSelection)
				{
					if (current == null)
					{
						DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
						return;
					}
				}
			}
			if (val.StretchEntities == null)
			{
				return;
			}
			DxfBlockPolarStretchAction.StretchEntity[] stretchEntities = val.StretchEntities;
			for (int i = 0; i < stretchEntities.Length; i++)
			{
				if (stretchEntities[i].Entity == null)
				{
					DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Resolves a properties table's column and row references; a miss does not stop the loops, it
	/// only sets the flag, and removal happens once at the end.
	/// </summary>
	internal class PropertiesTableBuilder : EvalGraphExpressionBinder
	{
		private ulong[] columnParameterHandles;

		private ulong[] columnUnknownHandles;

		private List<XRecordHandleBinder> rows = new List<XRecordHandleBinder>();

		public ulong[] ColumnParameterHandles
		{
			get
			{
				return columnParameterHandles;
			}
			set
			{
				columnParameterHandles = value;
			}
		}

		public ulong[] ColumnUnknownHandles
		{
			get
			{
				return columnUnknownHandles;
			}
			set
			{
				columnUnknownHandles = value;
			}
		}

		public List<XRecordHandleBinder> Rows
		{
			get
			{
				return rows;
			}
			set
			{
				rows = value;
			}
		}

		public PropertiesTableBuilder(DxfEvalGraphExpression dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			// Set when a column resolves to no object or when a row handle stays zero; either
			// case removes the owning graph.
			bool flag = false;
			DxfBlockPropertiesTable val = AsObject as DxfBlockPropertiesTable;
			// With no parameter handles, every column's two references are cleared; otherwise
			// ColumnParameterHandles and ColumnUnknownHandles are indexed in step with
			// ColumnInformation and each needs at least that many entries.
			if (ColumnParameterHandles == null || ColumnParameterHandles.Length == 0)
			{
				for (int i = 0; i < val.ColumnInformation.Length; i++)
				{
					val.ColumnInformation[i].Parameter = null;
					val.ColumnInformation[i].UnknownObject1 = null;
				}
			}
			else
			{
				for (int j = 0; j < val.ColumnInformation.Length; j++)
				{
					val.ColumnInformation[j].Parameter = documentBuilder.GetHandledObject<DxfObject>(ColumnParameterHandles[j]);
					val.ColumnInformation[j].UnknownObject1 = documentBuilder.GetHandledObject<DxfObject>(ColumnUnknownHandles[j]);
					// A column counts as unresolved only when both lookups fail; for example, a
					// found Parameter with a missing UnknownObject1 leaves the flag unchanged.
					if (val.ColumnInformation[j].Parameter != null || val.ColumnInformation[j].UnknownObject1 != null)
					{
						continue;
					}
					flag = true;
				}
			}
			if (rows != null)
			{
				foreach (XRecordHandleBinder current in Rows)
				{
					// Each row binder resolves itself first; a Handle still zero afterwards marks
					// that row as unresolved.
					current.ResolveReferences(documentBuilder);
					if (current.Handle == 0)
					{
						flag = true;
					}
				}
			}
			if (flag)
			{
				DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
			}
		}
	}
	/// <summary>
	/// Binds block representation data to the dynamic block it belongs to.
	/// </summary>
	internal class DynamicBlockBuilder : ObjectBuilder
	{
		private ulong blockHandle;

		public ulong BlockHandle
		{
			get
			{
				return blockHandle;
			}
			set
			{
				blockHandle = value;
			}
		}

		public DxfBlockRepresentationData RepresentationData => AsObject as DxfBlockRepresentationData;

		public DynamicBlockBuilder(DxfBlockRepresentationData dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			// Zero means no block, and DynamicBlock is then left untouched; a nonzero handle that
			// yields no DxfBlock aborts with an exception instead of a graph removal.
			if (BlockHandle != 0)
			{
				DxfBlock val = documentBuilder.GetHandledObject<DxfBlock>(BlockHandle);
				if (val == null)
				{
					throw new Exception(StringLookup.GetString(16572));
				}
				RepresentationData.DynamicBlock = val;
			}
		}
	}
	/// <summary>
	/// Resolves a stretch action's entities after the base class has resolved the attached
	/// entities.
	/// </summary>
	internal class StretchActionBuilder : AttachedEntitiesBuilder
	{
		private ulong[] stretchHandles;

		public ulong[] StretchHandles
		{
			get
			{
				return stretchHandles;
			}
			set
			{
				stretchHandles = value;
			}
		}

		public StretchActionBuilder(DxfBlockStretchAction dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfBlockStretchAction val = AsObject as DxfBlockStretchAction;
			if (stretchHandles == null || stretchHandles.Length == 0)
			{
				val.StretchEntities = null;
			}
			else
			{
				// As in the polar builder, StretchEntities must already hold an element for each
				// handle; misses are not thrown here but are caught by the scan below.
				for (int i = 0; i < stretchHandles.Length; i++)
				{
					val.StretchEntities[i].Entity = documentBuilder.GetHandledObject<DxfHandledObject>(stretchHandles[i]);
				}
			}
			if (val.StretchEntities == null)
			{
				return;
			}
			DxfBlockPolarStretchAction.StretchEntity[] stretchEntities = val.StretchEntities;
			// The first null Entity triggers one removal, and the break keeps it to a single call.
			for (int i = 0; i < stretchEntities.Length; i++)
			{
				if (stretchEntities[i].Entity == null)
				{
					DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Binds a user parameter to its variable object.
	/// </summary>
	internal class UserParameterBuilder : EvalGraphExpressionBinder
	{
		private ulong variableHandle;

		public ulong VariableHandle
		{
			get
			{
				return variableHandle;
			}
			set
			{
				variableHandle = value;
			}
		}

		public UserParameterBuilder(DxfBlockUserParameter dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfBlockUserParameter val = AsObject as DxfBlockUserParameter;
			if (val != null)
			{
				// Clearing first means a zero handle leaves Variable null rather than any earlier
				// value.
				val.Variable = null;
				if (VariableHandle != 0)
				{
					val.Variable = documentBuilder.FindObjectByHandle(VariableHandle);
					// A miss keeps Variable null and removes the owning graph's entries;
					// resolution still finishes without an exception.
					if (val.Variable == null)
					{
						DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
					}
				}
			}
		}
	}
	/// <summary>
	/// Resolves a visibility parameter's handle set and, for each visibility state, two selection
	/// sets.
	/// </summary>
	internal class VisibilityParameterBuilder : EvalGraphExpressionBinder
	{
		private ulong[] handleSetHandles;

		private ulong[][] visibilitySet1Handles;

		private ulong[][] visibilitySet2Handles;

		public ulong[][] VisibilitySet1Handles
		{
			get
			{
				return visibilitySet1Handles;
			}
			set
			{
				visibilitySet1Handles = value;
			}
		}

		public ulong[][] VisibilitySet2Handles
		{
			get
			{
				return visibilitySet2Handles;
			}
			set
			{
				visibilitySet2Handles = value;
			}
		}

		public ulong[] HandleSetHandles
		{
			get
			{
				return handleSetHandles;
			}
			set
			{
				handleSetHandles = value;
			}
		}

		public VisibilityParameterBuilder(DxfBlockVisibilityParameter dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfBlockVisibilityParameter val = AsObject as DxfBlockVisibilityParameter;
			if (val == null)
			{
				return;
			}
			if (handleSetHandles == null || handleSetHandles.Length == 0)
			{
				val.HandleSet = null;
			}
			else
			{
				val.HandleSet = new DxfHandledObjectCollection<DxfHandledObject>(handleSetHandles.Length, null);
				for (int i = 0; i < handleSetHandles.Length; i++)
				{
					// Zero handles are skipped, and unresolved ones are reported and left out, so
					// the set can be shorter than the array; for example, handles {5, 0, 9} with 9
					// missing give one object and one error message.
					if (handleSetHandles[i] != 0)
					{
						ulong num = handleSetHandles[i];
						DxfHandledObject val2 = documentBuilder.FindObjectByHandle(num);
						if (val2 == null)
						{
							ReportUnresolvedReference(documentBuilder, num);
						}
						else
						{
							val.HandleSet.Add(val2);
						}
					}
				}
			}
			// visibilitySet1Handles is indexed by state and needs an entry for every
			// VisibilityStates element; a null or empty entry clears that state's SelectionSet1.
			for (int j = 0; val.VisibilityStates != null && j < val.VisibilityStates.Length; j++)
			{
				if (visibilitySet1Handles[j] == null || visibilitySet1Handles[j].Length == 0)
				{
					val.VisibilityStates[j].SelectionSet1 = null;
					continue;
				}
				int num2 = visibilitySet1Handles[j].Length;
				val.VisibilityStates[j].SelectionSet1 = new DxfHandledObjectCollection<DxfHandledObject>(num2, null);
				for (int k = 0; k < num2; k++)
				{
					if (visibilitySet1Handles[j][k] != 0)
					{
						ulong num3 = visibilitySet1Handles[j][k];
						DxfHandledObject val3 = documentBuilder.FindObjectByHandle(num3);
						if (val3 == null)
						{
							ReportUnresolvedReference(documentBuilder, num3);
						}
						else
						{
							val.VisibilityStates[j].SelectionSet1.Add(val3);
						}
					}
				}
			}
			// Applies the same rules as the first selection set to SelectionSet2, reading from
			// visibilitySet2Handles.
			for (int l = 0; val.VisibilityStates != null && l < val.VisibilityStates.Length; l++)
			{
				if (visibilitySet2Handles[l] == null || visibilitySet2Handles[l].Length == 0)
				{
					val.VisibilityStates[l].SelectionSet2 = null;
					continue;
				}
				int num4 = visibilitySet2Handles[l].Length;
				val.VisibilityStates[l].SelectionSet2 = new DxfHandledObjectCollection<DxfHandledObject>(num4, null);
				for (int m = 0; m < num4; m++)
				{
					if (visibilitySet2Handles[l][m] != 0)
					{
						ulong num5 = visibilitySet2Handles[l][m];
						DxfHandledObject val4 = documentBuilder.FindObjectByHandle(num5);
						if (val4 == null)
						{
							ReportUnresolvedReference(documentBuilder, num5);
						}
						else
						{
							val.VisibilityStates[l].SelectionSet2.Add(val4);
						}
					}
				}
			}
			// A null found in HandleSet or in any state's selection set triggers one removal and
			// ends resolution.
			if (val.HandleSet != null)
			{
				foreach (DxfHandledObject current in val.HandleSet)
				{
					if (current == null)
					{
						DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
						return;
					}
				}
			}
			// The loops above skip a null VisibilityStates; this check does the same for the scan.
			if (val.VisibilityStates == null)
			{
				return;
			}
			for (int n = 0; n < val.VisibilityStates.Length; n++)
			{
				if (val.VisibilityStates[n].SelectionSet1 != null)
				{
					foreach (DxfHandledObject current2 in val.VisibilityStates[n].SelectionSet1)
					{
						if (current2 == null)
						{
							DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
							return;
						}
					}
				}
				if (val.VisibilityStates[n].SelectionSet2 == null)
				{
					continue;
				}
				foreach (DxfHandledObject current3 in val.VisibilityStates[n].SelectionSet2)
				{
					if (current3 == null)
					{
						DynamicBlockHelpers.RemoveUnresolvedEntries(val.OwnerObjectSoftReference as DxfEvalGraph);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Adds an error message with UnresolvedReference status and the handle as its argument to
		/// the reader's message list; reading continues.
		/// </summary>
		private void ReportUnresolvedReference(DxfReaderBase reader, ulong handle)
		{
			DxfMessage val = new DxfMessage(DxfStatus.UnresolvedReference, Severity.Error, StringLookup.GetString(16533), (object)handle);
			reader.Messages.Add(val);
		}
	}
	/// <summary>
	/// Resolves the expression object of each node in an eval graph.
	/// </summary>
	internal class EvalGraphBuilder : ObjectBuilder
	{
		private ulong[] nodeExpressionHandles;

		/// <summary>
		/// The parameter whose graph this is, when the graph is read as part of it; its
		/// references are then resolved with the parameter's.
		/// </summary>
		public DxfBlockParameter BlockParameter { get; set; }

		public ulong[] NodeExpressionHandles
		{
			get
			{
				return nodeExpressionHandles;
			}
			set
			{
				nodeExpressionHandles = value;
			}
		}

		public EvalGraphBuilder(DxfEvalGraph dxfObject)
			: base(dxfObject)
		{
		}

		public override void ResolveReferences(DxfReaderBase documentBuilder)
		{
			base.ResolveReferences(documentBuilder);
			DxfEvalGraph val = AsObject as DxfEvalGraph;
			if (val.Nodes == null)
			{
				return;
			}
			// NodeExpressionHandles is indexed in parallel with Nodes and needs an entry for each
			// node.
			int num = DynamicBlockHelpers.CountGraphNodes(val.Nodes);
			for (int i = 0; i < num; i++)
			{
				val.Nodes[i].Expression = documentBuilder.GetHandledObject<DxfObject>(NodeExpressionHandles[i]);
			}
			DxfEvalGraph.GraphNode[] nodes = val.Nodes;
			// Unlike the other builders, removal here is applied to this graph itself rather than
			// to an owner read through a soft reference; the break keeps it to a single call.
			foreach (DxfEvalGraph.GraphNode val2 in nodes)
			{
				if (val2.Expression == null)
				{
					DynamicBlockHelpers.RemoveUnresolvedEntries(val);
					break;
				}
			}
		}
	}
}
