/*
 * Provides length helpers that return zero for a null array or list, so callers can size loops
 * without their own null checks. It also provides RemoveUnresolvedEntries, which the builders call
 * when a dynamic-block reference cannot be resolved.
 */
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock.Utils
{
	internal static class DynamicBlockHelpers
	{
		/// <summary>
		/// The Count helpers differ only in element type: each returns Length, or Count for the
		/// list, and 0 for null.
		/// </summary>
		public static int CountConnectionPoints(DxfConnectionPoint[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountDoubles(double[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountHandledObjects(DxfHandledObject[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountHandledObjectList(global::System.Collections.Generic.IList<DxfHandledObject> a)
		{
			if (a != null)
			{
				return a.Count;
			}
			return 0;
		}

		public static int CountGraphNodeIds(DxfEvalGraph.GraphNodeId[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountStrings(string[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountInts(int[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountStretchEntities(DxfBlockPolarStretchAction.StretchEntity[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountPoints2D(QUAVIRA.Math.Point2D[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountLookupInfos(DxfLookupActionInformation[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountStretchNodes(DxfBlockPolarStretchAction.StretchNode[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountVisibilityStates(DxfVisibilityState[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountGraphNodes(DxfEvalGraph.GraphNode[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		public static int CountGraphEdges(DxfEvalGraph.GraphEdge[] a)
		{
			if (a != null)
			{
				return a.Length;
			}
			return 0;
		}

		/// <summary>
		/// Acts only when the graph's soft owner is a DxfDictionary. It then removes from that
		/// dictionary's Entries what RemoveAll matches for the looked-up key, and does nothing for
		/// any other owner, including a null one.
		/// </summary>
		public static void RemoveUnresolvedEntries(DxfEvalGraph a)
		{
			DxfDictionary val = a.OwnerObjectSoftReference as DxfDictionary;
			if (val != null)
			{
				val.Entries.RemoveAll(StringLookup.GetString(16598));
			}
		}
	}
}
