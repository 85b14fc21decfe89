/*
 * Holds persistent sub-entity naming records: flag sets, anchored names, composite name lists,
 * groups of sets, and a table that binds referenced sub-entities to points. Every class supports
 * deep copying through a CloneContext. Each Clone asks the context for an existing copy, creates
 * and registers a new one only if none exists, and then calls CopyFrom, so an object reached twice
 * in the graph maps to a single copy. Most classes also read and write themselves through
 * IPersSubentDataReader/IPersSubentDataWriter. Each ReadFrom/WriteTo handles the base fields first
 * and then its own fields, in an order that reading and writing must both keep.
 */
using System;
using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects.Associations.PersSubentNaming
{
	/// <summary>
	/// An anchored sub-entity extended with an IndexedSubentGroup that is serialized after the
	/// anchor and ordinal.
	/// </summary>
	class SubentNameWrapper : AnchoredSubent
	{
		#region Public Instance Methods

		public override IGraphCloneable Clone(CloneContext context)
		{
			// A non-null result means this node was already copied during the current clone pass,
			// so the same copy is returned and shared references stay shared.
			SubentNameWrapper result = (SubentNameWrapper)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNameWrapper();
				// Registration happens before CopyFrom so that any path leading back to this
				// object while its fields are being copied finds the new result instead of cloning
				// again.
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom (source, context);
			SubentNameWrapper pg = (SubentNameWrapper)source;
			// Replaces the group created by the field initializer with the context's copy of the
			// source group.
			group = (IndexedSubentGroup)context.Clone(pg.group);
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			// The group's data follows the anchor and ordinal in the stream, the same order
			// WriteTo uses.
			group.ReadFrom(data, reader);
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			group.WriteTo(data, writer);
		}
		#endregion

		#region Private Fields
		IndexedSubentGroup group = new IndexedSubentGroup();
		#endregion

	}

	/// <summary>
	/// A sub-entity record made of a key, two byte flags stored as 0 or 1, and a list of uint ids.
	/// </summary>
	class SubentNameFlags : SubentNamingBase
	{
		#region Properties	
		public uint Key
		{
			get { return key; }
			set { key = value; }
		}

		/// <summary>
		/// IsVisible reads and writes the first flag and IsHidden the second flag.
		/// </summary>
		public byte IsVisible
		{
			get { return firstFlag; }
			set { firstFlag = value; }
		}

		public byte IsHidden
		{
			get { return secondFlag; }
			set { secondFlag = value; }
		}

		public List<uint> Ids
		{
			get { return ids; }
			set { ids = value; }
		}

		#endregion

		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			SubentNameFlags result = (SubentNameFlags)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNameFlags();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom (source, context);
			SubentNameFlags other = (SubentNameFlags)source;
			key = other.key;
			firstFlag = other.firstFlag;
			secondFlag = other.secondFlag;
			// Ids are appended to this instance's list; a fresh clone starts with an empty list,
			// so it ends up with the same ids as the source.
			foreach (uint id in other.ids)
				ids.Add(id);
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			// Field order in the stream is key, first flag, second flag, then the id list.
			key = reader.ReadCount();
			// Any nonzero value read becomes 1, so a stored 5 is loaded as flag 1.
			firstFlag = (byte)(reader.ReadCount() != 0 ? 1 : 0);
			secondFlag = (byte)(reader.ReadCount() != 0 ? 1 : 0);
			UintListSerializer.ReadUIntList(reader, ids);
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			writer.WriteCount(key);
			// Only 0 or 1 is written: a flag set to 2 through IsVisible is written as 1.
			writer.WriteCount((uint)(firstFlag != 0 ? 1 : 0));
			writer.WriteCount((uint)(secondFlag != 0 ? 1 : 0));
			UintListSerializer.WriteUIntList(writer, ids);
		}


		#endregion
		
		#region Private Fields
		List<uint> ids = new List<uint>();
		uint key;
		byte firstFlag;
		byte secondFlag;
		#endregion
	}

	/// <summary>
	/// Base for sub-entities tied to an anchor SubentSet plus a uint ordinal, which follow the base
	/// fields in the stream.
	/// </summary>
	class AnchoredSubent : BasicSubentity
	{
		#region Properties
		internal SubentSet Anchor
		{
			get { return anchor; }
			set { anchor = value; }
		}

		public uint Ordinal
		{
			get { return ordinal; }
			set { ordinal = value; }
		}
		#endregion

		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			AnchoredSubent result = (AnchoredSubent)context.GetExistingClone(this);
			if (result == null)
			{
				result = new AnchoredSubent();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom (source, context);
			AnchoredSubent pd = (AnchoredSubent)source;
			// The anchor is cloned through the context, and the ordinal is copied as a plain
			// value.
			anchor = (SubentSet)context.Clone(pd.anchor);
			ordinal = pd.ordinal;
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			// Reads into the SubentSet created by the field initializer, then reads the ordinal
			// with ReadCount.
			anchor.ReadFrom(data, reader);
			ordinal = reader.ReadCount();
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			anchor.WriteTo(data, writer);
			writer.WriteCount(ordinal);
		}
		#endregion

		#region Private Fields
		SubentSet anchor = new SubentSet();
		uint ordinal;
		#endregion
	}

	/// <summary>
	/// Carries no state of its own, so cloning only produces a new instance linked to the source in
	/// the context.
	/// </summary>
	class SimpleSubentName : CloneableNode
	{
		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			SimpleSubentName result = (SimpleSubentName)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SimpleSubentName();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(CloneableNode source, CloneContext context)
		{
			base.CopyFrom(source, context);
		}
		#endregion
	}

	/// <summary>
	/// Extends the base group list with two id lists that hold one pair of ids for each of the base
	/// list's Count entries.
	/// </summary>
	class SubentNameList : SubentGroupList
	{
		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			SubentNameList result = (SubentNameList)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNameList();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentGroupList source, CloneContext context)
		{
			base.CopyFrom(source, context);
			SubentNameList pd = (SubentNameList)source;
			// Appends to the existing lists; on a fresh clone they are empty, so they end up equal
			// to the source's.
			foreach (uint id in pd.firstIds)
				firstIds.Add(id);
			foreach (uint id in pd.secondIds)
				secondIds.Add(id);
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			// Both lists are cleared so a repeated read does not add to old ids. Count comes from
			// the base data just read. For example, Count 3 reads six ids in the order first,
			// second, first, second, first, second.
			firstIds.Clear();
			secondIds.Clear();
			for (int nx = Count, dx = 0; dx < nx; ++dx)
			{
				firstIds.Add(reader.ReadId());
				secondIds.Add(reader.ReadId());
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			// Both id lists need at least Count entries. Indexing past the end of either list
			// throws, and the ids of each index are written as an interleaved pair.
			for (int nx = Count, dx = 0; dx < nx; ++dx)
			{
				writer.WriteId(firstIds[dx]);
				writer.WriteId(secondIds[dx]);
			}
		}
		#endregion

		#region Private Fields
		List<uint> firstIds = new List<uint>();
		List<uint> secondIds = new List<uint>();
		#endregion
	}

	/// <summary>
	/// An anchored sub-entity whose names are held in a SubentNameList, serialized after the anchor
	/// and ordinal.
	/// </summary>
	class CompositeSubentName : AnchoredSubent
	{
		#region Properties
		public SubentNameList Entries
		{
			// There is no setter, but the returned list can be changed in place.
			get { return entries; }
		}
		#endregion

		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			CompositeSubentName result = (CompositeSubentName)context.GetExistingClone(this);
			if (result == null)
			{
				result = new CompositeSubentName();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom(source, context);
			CompositeSubentName pd = (CompositeSubentName)source;
			// Replaces the initializer's empty list with the context's copy of the source list.
			entries = (SubentNameList)context.Clone(pd.entries);
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			entries.ReadFrom(data, reader);
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			entries.WriteTo(data, writer);
		}
		#endregion

		#region Private Fields
		SubentNameList entries = new SubentNameList();
		#endregion
	}

	/// <summary>
	/// The protected constructor means only subclasses can be created; this class adds nothing to
	/// SubentityBase.
	/// </summary>
	abstract class SubentNamingBase : SubentityBase
	{
		protected SubentNamingBase()
		{
		}
	}

	/// <summary>
	/// Root of a small clone hierarchy with no fields; CopyFrom is empty, and subclasses that add
	/// state override it.
	/// </summary>
	class CloneableNode : IGraphCloneable
	{
		#region Public Instance Methods
		public virtual IGraphCloneable Clone(CloneContext context)
		{
			CloneableNode result = (CloneableNode)context.GetExistingClone(this);
			if (result == null)
			{
				result = new CloneableNode();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public virtual void CopyFrom(CloneableNode source, CloneContext context)
		{
		}
		#endregion
	}

	/// <summary>
	/// Holds an id followed by a counted list of SubentSet objects.
	/// </summary>
	class SubentNodeGroup : SubentNamingBase
	{
		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			SubentNodeGroup result = (SubentNodeGroup)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNodeGroup();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom(source, context);
			SubentNodeGroup pd = (SubentNodeGroup)source;
			id = pd.id;
			// Each set is cloned through the context and appended to this instance's list.
			foreach (SubentSet set in pd.sets)
				sets.Add((SubentSet)context.Clone(set));
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			id = reader.ReadId();
			// A count is read first, then that many sets. A count of 0 adds nothing, and sets read
			// here are appended to any already present.
			for (uint count = reader.ReadCount(), ix = 0; ix < count; ++ix)
			{
				SubentSet set = new SubentSet();
				set.ReadFrom(data, reader);
				sets.Add(set);
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			writer.WriteId(id);
			writer.WriteCount((uint)sets.Count);
			foreach (SubentSet set in sets)
				set.WriteTo(data, writer);
		}
		#endregion

		#region Private Fields
		uint id;
		List<SubentSet> sets = new List<SubentSet>();
		#endregion
	}

	/// <summary>
	/// Holds an id, a list of groups of SubentSet objects, and a list of groups of id lists; each
	/// level is prefixed by its count in the stream.
	/// </summary>
	class SubentNameGroups : SubentNamingBase
	{
		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			SubentNameGroups result = (SubentNameGroups)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNameGroups();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom(source, context);
			SubentNameGroups pd = (SubentNameGroups)source;
			id = pd.id;
			// Both collections are cleared first, so copying into an instance that already has
			// groups replaces them.
			setGroups.Clear();
			foreach (List<SubentSet> sourceGroup in pd.setGroups)
			{
				List<SubentSet> group = new List<SubentSet>();
				setGroups.Add(group);
				foreach (SubentSet set in sourceGroup)
					group.Add((SubentSet)context.Clone(set));
			}
			idGroups.Clear();
			foreach (List<List<uint>> sourceGroup in pd.idGroups)
			{
				List<List<uint>> group = new List<List<uint>>();
				idGroups.Add(group);
				foreach (List<uint> ids in sourceGroup)
					group.Add(new List<uint>(ids));
			}
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			id = reader.ReadId();
			// Stream layout: id, set-group count, and for each group its set count followed by the
			// sets. Then comes the id-group count, and for each group its list count, followed by
			// each list's id count and ids.
			for (uint groupCount = reader.ReadCount(), gx = 0; gx < groupCount; ++gx)
			{
				uint setCount = reader.ReadCount();
				List<SubentSet> group = new List<SubentSet>();
				setGroups.Add(group);
				for (uint sx = 0; sx < setCount; ++sx)
				{
					SubentSet set = new SubentSet();
					set.ReadFrom(data, reader);
					group.Add(set);
				}
			}
			for (uint groupCount = reader.ReadCount(), gx = 0; gx < groupCount; ++gx)
			{
				uint listCount = reader.ReadCount();
				List<List<uint>> group = new List<List<uint>>();
				idGroups.Add(group);
				for (uint lx = 0; lx < listCount; ++lx)
				{
					uint idCount = reader.ReadCount();
					List<uint> ids = new List<uint>();
					group.Add(ids);
					for (uint ix = 0; ix < idCount; ++ix)
						ids.Add(reader.ReadId());
				}
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			writer.WriteId(id);
			writer.WriteCount((uint)setGroups.Count);
			foreach (List<SubentSet> group in setGroups)
			{
				writer.WriteCount((uint)group.Count);
				foreach (SubentSet set in group)
					set.WriteTo(data, writer);
			}
			// Example: one id group holding lists of 1 and 3 ids writes the counts 1, then 2, then
			// 1 and one id, then 3 and three ids.
			writer.WriteCount((uint)idGroups.Count);
			foreach (List<List<uint>> group in idGroups)
			{
				writer.WriteCount((uint)group.Count);
				foreach (List<uint> ids in group)
				{
					writer.WriteCount((uint)ids.Count);
					foreach (uint value in ids)
						writer.WriteId(value);
				}
			}
		}
		#endregion

		#region Private Fields
		uint id;
		List<List<SubentSet>> setGroups = new List<List<SubentSet>>();
		List<List<List<uint>>> idGroups = new List<List<List<uint>>>();
		#endregion
	}

	/// <summary>
	/// Holds a revision number and a list of bindings, each pairing a referenced sub-entity with a
	/// list of points.
	/// </summary>
	class SubentNameTable : SubentNamingBase
	{
		#region Properties
		public uint Revision
		{
			get { return revision; }
			set { revision = value; }
		}

		public List<SubentNameBinding> Items
		{
			get { return items; }
			set { items = value; }
		}
		#endregion

		#region Public Instance Methods
		public override IGraphCloneable Clone(CloneContext context)
		{
			SubentNameTable result = (SubentNameTable)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNameTable();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public override void CopyFrom(SubentityBase source, CloneContext context)
		{
			base.CopyFrom(source, context);
			SubentNameTable pd = (SubentNameTable)source;
			revision = pd.revision;
			foreach (SubentNameBinding item in pd.items)
				items.Add((SubentNameBinding)context.Clone(item));
		}

		public override void ReadFrom(PersistentNamingData data, IPersSubentDataReader reader)
		{
			base.ReadFrom(data, reader);
			revision = reader.ReadCount();
			// Per binding the stream holds the sub-entity from data.ReadSubent, a point count, and
			// then X, Y and a detail set for each point.
			for (uint count = reader.ReadCount(), ix = 0; ix < count; ++ix)
			{
				SubentNameBinding binding = new SubentNameBinding();
				items.Add(binding);
				// The reference is read through the shared PersistentNamingData, so it can resolve
				// to an object known to that data.
				binding.Reference = data.ReadSubent(reader);
				for (uint pointCount = reader.ReadCount(), px = 0; px < pointCount; ++px)
				{
					SubentPoint point = new SubentPoint();
					binding.Points.Add(point);
					point.X = reader.ReadDouble();
					point.Y = reader.ReadDouble();
					point.Detail.ReadFrom(data, reader);
				}
			}
		}

		public override void WriteTo(PersistentNamingData data, IPersSubentDataWriter writer)
		{
			base.WriteTo(data, writer);
			writer.WriteCount(revision);
			writer.WriteCount((uint)items.Count);
			foreach (SubentNameBinding binding in items)
			{
				// Mirrors ReadSubent, so each binding's reference is written through the same
				// PersistentNamingData before its points.
				data.WriteSubent(writer, binding.Reference);
				writer.WriteCount((uint)binding.Points.Count);
				foreach (SubentPoint point in binding.Points)
				{
					writer.WriteDouble(point.X);
					writer.WriteDouble(point.Y);
					point.Detail.WriteTo(data, writer);
				}
			}
		}
		#endregion

		#region Private Fields
		uint revision;
		List<SubentNameBinding> items = new List<SubentNameBinding>();
		#endregion
	}

	/// <summary>
	/// Links a referenced sub-entity with the points recorded for it; both are deep-copied through
	/// the clone context.
	/// </summary>
	class SubentNameBinding : IGraphCloneable
	{
		#region Properties
		public SubentityBase Reference
		{
			get { return reference; }
			set { reference = value; }
		}

		public List<SubentPoint> Points
		{
			get { return points; }
			set { points = value; }
		}
		#endregion

		#region Public Instance Methods
		public virtual IGraphCloneable Clone(CloneContext context)
		{
			SubentNameBinding result = (SubentNameBinding)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentNameBinding();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public virtual void CopyFrom(SubentNameBinding source, CloneContext context)
		{
			// The reference goes through the context, so a sub-entity shared by several bindings
			// is copied once.
			reference = (SubentityBase)context.Clone(source.reference);
			foreach (SubentPoint point in source.points)
				points.Add((SubentPoint)context.Clone(point));
		}
		#endregion

		#region Private Fields
		SubentityBase reference;
		List<SubentPoint> points = new List<SubentPoint>();
		#endregion
	}

	/// <summary>
	/// A 2D coordinate pair plus a detail SubentSet, which is serialized after X and Y.
	/// </summary>
	class SubentPoint : IGraphCloneable
	{
		#region Properties
		public double X
		{
			get { return x; }
			set { x = value; }
		}

		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		public SubentSet Detail
		{
			get { return detail; }
			set { detail = value; }
		}
		#endregion

		#region Public Instance Methods
		public virtual IGraphCloneable Clone(CloneContext context)
		{
			SubentPoint result = (SubentPoint)context.GetExistingClone(this);
			if (result == null)
			{
				result = new SubentPoint();
				context.RegisterClone( this, result );
				result.CopyFrom( this, context );
			}
			return result;
		}

		public virtual void CopyFrom(SubentPoint source, CloneContext context)
		{
			x = source.x;
			y = source.y;
			// X and Y are copied as values, and the detail set is replaced by the context's copy
			// of the source's set.
			detail = (SubentSet)context.Clone(source.detail);
		}
		#endregion

		#region Private Fields
		double x;
		double y;
		SubentSet detail = new SubentSet();
		#endregion
	}
}
