/*
 * Holds an optional compound object reference as an ordered list of handled objects and moves it
 * through DWG and DXF records and graph cloning. CompoundObjectRef keeps a status and an
 * ICompoundObjectRef; on read, a presence flag decides whether one is built, with negative
 * versions using ObjectRefList directly and other versions naming the class first. Writing always
 * emits the presence flag, class name and the newer list layout, so data read in the
 * negative-version layout is written back in the other layout. Top and leaf objects are the first
 * and last list entries.
 */
using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
namespace QUAVIRA.Cad.Model
{
	public class CompoundObjectRef : IGraphCloneable
	{
		internal interface ICompoundObjectRef : IGraphCloneable
		{
			IDxfHandledObject LeafObject2 { get; }
			IDxfHandledObject TopObject2 { get; }
			string AcClass { get; }
			void ReadFrom(DwgEntityReader reader, short version);
			void WriteTo(DwgEntityWriter writer);
			void ReadFrom(DxfReader reader, int version);
			void WriteTo(DxfWriter writer);
		}
		/// <summary>
		/// Stores the path as owned handled objects, the first entry being the top object and the
		/// last the leaf.
		/// </summary>
		internal class ObjectRefList : ICompoundObjectRef, IGraphCloneable
		{
			internal const string PathObjectIdClassName = "AcDbImpBlockRefPathObjectId";
			public virtual string AcClass
			{
				get
				{
					return StringLookup.GetString(4530);
				}
			}
			public IList<OwnedHandledObject> Items
			{
				get
				{
					return items;
				}
			}
			public IDxfHandledObject LastObject
			{
				get
				{
					if (items.Count != 0)
					{
						return items[items.Count - 1].Owner;
					}
					return null;
				}
			}
			public IDxfHandledObject FirstObject
			{
				get
				{
					if (items.Count != 0)
					{
						return items[0].Owner;
					}
					return null;
				}
			}
			IDxfHandledObject ICompoundObjectRef.LeafObject2
			{
				get
				{
					return LastObject;
				}
			}
			IDxfHandledObject ICompoundObjectRef.TopObject2
			{
				get
				{
					return FirstObject;
				}
			}
			/// <summary>
			/// Registering the new clone before CopyFrom lets GetExistingClone hand back this same
			/// clone to any request made while the items are being copied.
			/// </summary>
			public virtual IGraphCloneable Clone(CloneContext cloneContext)
			{
				ObjectRefList clone = (ObjectRefList)cloneContext.GetExistingClone(this);
				if (clone == null)
				{
					clone = new ObjectRefList();
					cloneContext.RegisterClone(this, clone);
					clone.CopyFrom(this, cloneContext);
				}
				return clone;
			}
			public virtual void CopyFrom(ObjectRefList from, CloneContext cloneContext)
			{
				foreach (OwnedHandledObject item in from.items)
				{
					items.Add((OwnedHandledObject)cloneContext.Clone(item));
				}
			}
			/// <summary>
			/// A negative version reads one flagged item plus its optional path; any other version
			/// reads a short that is discarded, then a count and that many items.
			/// </summary>
			public virtual void ReadFrom(DwgEntityReader reader, short version)
			{
				DwgBitReader stream = reader.CurrentStream;
				if (version < 0)
				{
					OwnedHandledObject item;
					byte flags = stream.ReadRawByte();
					item = new OwnedHandledObject();
					// Flag bit 1 reads the handle straight away; otherwise the owner is set later
					// through the object reference callback.
					if ((flags & 1) != 0)
					{
						item.ReadDwgHandle(reader);
					}
					else
					{
						reader.ReadObjectReference(delegate (DxfObjectReference objectReference)
						{
							item.Owner = objectReference.Value;
						});
					}
					// Path items are added before the item itself, so the item becomes LastObject
					// (the leaf) and the first path entry the top. With a zero handle or bit 2
					// clear no path is read and the list holds one entry.
					if (item.Handle != 0ul && (flags & 2) != 0)
					{
						int count = stream.ReadBitLong();
						for (int j = 0; j < count; j++)
						{
							OwnedHandledObject pathItem = new OwnedHandledObject();
							pathItem.ReadDwgHandle(reader);
							items.Add(pathItem);
						}
					}
					items.Add(item);
				}
				else
				{
					stream.ReadBitShort();
					int count = stream.ReadBitLong();
					for (int m = 0; m < count; m++)
					{
						OwnedHandledObject item = new OwnedHandledObject();
						item.Read(reader);
						items.Add(item);
					}
				}
			}
			/// <summary>
			/// Always writes the non-negative layout: a zero short, the count, then each item,
			/// which ReadFrom reads back when the version is not negative.
			/// </summary>
			public virtual void WriteTo(DwgEntityWriter writer)
			{
				DwgBitWriter stream = writer.RecordWriter;
				stream.WriteBitShort(0);
				stream.WriteBitLong(items.Count);
				foreach (OwnedHandledObject item in items)
				{
					item.Write(writer);
				}
			}
			/// <summary>
			/// Mirrors the DWG reader with group codes: 70 for flags, 330 for a reference, 90 for
			/// the path count; the newer layout has a value under 90 that is ignored and the count
			/// under 91.
			/// </summary>
			public virtual void ReadFrom(DxfReader reader, int version)
			{
				if (version < 0)
				{
					OwnedHandledObject item;
					short flags = reader.ReadShort(70);
					item = new OwnedHandledObject();
					if ((flags & 1) != 0)
					{
						item.ReadOwnerHandle(reader);
					}
					else
					{
						reader.ReadHandleWithAction(330, delegate (DxfObjectReference objectReference)
						{
							item.Owner = objectReference.Value;
						});
					}
					if (item.Handle != 0ul && (flags & 2) != 0)
					{
						int count = reader.ReadInt(90);
						for (int j = 0; j < count; j++)
						{
							OwnedHandledObject pathItem = new OwnedHandledObject();
							pathItem.ReadOwnerHandle(reader);
							items.Add(pathItem);
						}
					}
					items.Add(item);
				}
				else
				{
					reader.ReadInt(90);
					int count = reader.ReadInt(91);
					for (int m = 0; m < count; m++)
					{
						OwnedHandledObject item = new OwnedHandledObject();
						item.Read(reader);
						items.Add(item);
					}
				}
			}
			public virtual void WriteTo(DxfWriter writer)
			{
				writer.WriteValue(90, 0);
				writer.WriteValue(91, items.Count);
				foreach (OwnedHandledObject item in items)
				{
					item.Write(writer);
				}
			}
			private List<OwnedHandledObject> items = new List<OwnedHandledObject>();
		}
		private CompoundObjectRefStatus status;
		private ICompoundObjectRef reference;
		public CompoundObjectRefStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}
		public IDxfHandledObject LeafObject
		{
			get
			{
				// Throws NullReferenceException when no reference has been read or set.
				return reference.LeafObject2;
			}
		}
		public IDxfHandledObject TopObject
		{
			get
			{
				return reference.TopObject2;
			}
		}
		public virtual IGraphCloneable Clone(CloneContext cloneContext)
		{
			CompoundObjectRef compoundObjectRef = (CompoundObjectRef)cloneContext.GetExistingClone(this);
			if (compoundObjectRef == null)
			{
				compoundObjectRef = new CompoundObjectRef();
				cloneContext.RegisterClone(this, compoundObjectRef);
				compoundObjectRef.CopyFrom(this, cloneContext);
			}
			return compoundObjectRef;
		}
		public virtual void CopyFrom(CompoundObjectRef from, CloneContext cloneContext)
		{
			status = from.status;
			reference = (ICompoundObjectRef)cloneContext.Clone(from.reference);
		}
		internal ICompoundObjectRef Reference
		{
			get
			{
				return reference;
			}
			set
			{
				reference = value;
			}
		}
		/// <summary>
		/// Only one class name is accepted; any other name throws, so reading stops on an unknown
		/// reference type.
		/// </summary>
		internal static ICompoundObjectRef CreateReference(string className)
		{
			ICompoundObjectRef result = null;
			if (className == StringLookup.GetString(4215))
			{
				result = new ObjectRefList();
			}
			else
			{
				throw new Exception(StringLookup.GetString(4203) + className + StringLookup.GetString(4119));
			}
			return result;
		}
		internal void ReadDwg(DwgEntityReader reader, short version)
		{
			DwgBitReader stream = reader.CurrentStream;
			// A clear presence bit leaves reference as it was, null on a fresh instance.
			if (stream.ReadBit())
			{
				// Negative versions carry no class name string, so the list type is assumed.
				if (version < 0)
				{
					reference = new ObjectRefList();
				}
				else
				{
					string text = stream.ReadString();
					reference = CreateReference(text);
				}
				reference.ReadFrom(reader, version);
			}
		}
		internal void WriteDwg(DwgEntityWriter writer)
		{
			DwgBitWriter stream = writer.RecordWriter;
			// The presence bit is written before the class name and payload, matching the order
			// ReadDwg expects.
			stream.WriteBit(reference != null);
			if (reference != null)
			{
				stream.WriteString(reference.AcClass);
				reference.WriteTo(writer);
			}
		}
		internal void ReadDxf(DxfReader reader, int version)
		{
			if (reader.ReadBool(290))
			{
				if (version < 0)
				{
					reference = new ObjectRefList();
				}
				else
				{
					reference = CreateReference(reader.ReadString(1));
				}
				reference.ReadFrom(reader, version);
			}
		}
		internal void WriteDxf(DxfWriter writer)
		{
			// Group 290 carries presence and group 1 the class name, following the same order as
			// the DWG form.
			writer.WriteValue(290, reference != null);
			if (reference != null)
			{
				writer.WriteValue(1, reference.AcClass);
				reference.WriteTo(writer);
			}
		}
	}
}
