/*
 * Stores an object's owner as an object reference plus, when that owner is an external-reference
 * block, a separate handle, and moves this pair through DWG and DXF streams and through graph
 * cloning. Both Write methods derive the flags from the current owner via CalculateOwnerFlags. The
 * matching Read methods read a zero byte, then the flags, then the fields that the flags select,
 * in the same order. Owner references are assigned through callbacks passed to the reader or
 * context, not returned directly.
 */
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Drawing;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Holds the owner of a handled object: a reference to the owning object
	/// and, for external references, the handle of the owner in the referenced drawing.
	/// </summary>
	internal class OwnedHandledObject : IGraphCloneable
	{
		/// <summary>
		/// Indicates how the owner of the object is stored.
		/// </summary>
		[Flags]
		internal enum OwnerFlags: byte
		{
			/// <summary>
			/// There is no owner.
			/// </summary>
			None = 0,
			/// <summary>
			/// The object is owned by an object in the same drawing.
			/// </summary>
			Owned = 1,
			/// <summary>
			/// The object is owned by an external reference block.
			/// </summary>
			External = 2,
		}

		/// <summary>
		/// Owner reads through this reference, and every setter and read path replaces it rather
		/// than changing it in place.
		/// </summary>
		private DxfObjectReference ownerReference = DxfObjectReference.Null;

		/// <summary>
		/// The handle of the owner.
		/// </summary>
		public ulong Handle { get; set; }

		/// <summary>
		/// The owner of the object.
		/// </summary>
		public IDxfHandledObject Owner
		{
			get { return ownerReference.Value; }
			set { ownerReference = DxfObjectReference.GetReference(value); }
		}

		public virtual void Read(DwgEntityReader reader)
		{
			DwgBitReader stream = reader.CurrentStream;
			// A nonzero leading byte throws before any flag is read, and Write always emits zero
			// here.
			if (stream.ReadByte() != 0)
			{
				throw new Exception();
			}
			OwnerFlags ownerFlags = (OwnerFlags)stream.ReadByte();
			// External is tested first and returns, so a flags byte with both bits set (3) is read
			// as external: the handle, then the owner, as Write emits them.
			if ((ownerFlags & OwnerFlags.External) != 0)
			{
				Handle = reader.ReadHandleReference();
				reader.ReadObjectReference(
				    (reference) => ownerReference = reference);
				return;
			}
			if ((ownerFlags & OwnerFlags.Owned) != 0)
			{
				reader.ReadObjectReference(
				(reference) => ownerReference = reference);
			}
		}

		public virtual void Write(DwgEntityWriter writer)
		{
			DwgBitWriter recordWriter = writer.RecordWriter;
			recordWriter.WriteByte(0);
			// Starting from None means a null Owner writes flags 0 and nothing after them;
			// otherwise exactly one of External or Owned is chosen.
			OwnerFlags ownerFlags = CalculateOwnerFlags(OwnerFlags.None);
			recordWriter.WriteByte((byte)ownerFlags);
			IDxfHandledObject owner = Owner;
			if ((ownerFlags & OwnerFlags.External) != 0)
			{
				recordWriter.WriteHandle(null, Handle);
				// An external owner is written as a hard pointer, while an ordinary owner below is
				// written as a soft pointer.
				recordWriter.WriteHardPointerReference(owner);
				return;
			}
			if ((ownerFlags & OwnerFlags.Owned) != 0)
			{
				recordWriter.WriteSoftPointerReference(owner);
			}
		}

		public virtual void Read(DxfReader reader)
		{
			// Group 281 plays the role of the DWG leading byte and must hold 0.
			if (reader.ReadByte(281) != 0)
			{
				throw new Exception();
			}
			OwnerFlags ownerFlags = (OwnerFlags)reader.ReadByte(280);
			if ((ownerFlags & OwnerFlags.External) != 0)
			{
				// Group codes 320 and 341 are read in the order that the DXF Write emits them.
				Handle = reader.ReadHandle(320);
				reader.ReadHandleWithAction(341,
					(reference) => ownerReference = reference);
				return;
			}
			if ((ownerFlags & OwnerFlags.Owned) != 0)
			{
				reader.ReadHandleWithAction(332,
					(reference) => ownerReference = reference);
			}
		}

		public virtual void Write(DxfWriter writer)
		{
			writer.WriteValue(281, (byte)0);
			OwnerFlags ownerFlags = CalculateOwnerFlags(OwnerFlags.None);
			writer.WriteValue(280, (byte)ownerFlags);
			IDxfHandledObject owner = Owner;
			if ((ownerFlags & OwnerFlags.External) != 0)
			{
				writer.WriteValue(320, Handle);
				writer.WriteObjectReference(341, owner);
				return;
			}
			if ((ownerFlags & OwnerFlags.Owned) != 0)
			{
				writer.WriteObjectReference(332, owner);
			}
		}

		/// <summary>
		/// Calculates which owner flags are appropriate for the current owner.
		/// </summary>
		private OwnerFlags CalculateOwnerFlags(OwnerFlags ownerFlags)
		{
			// Example: a DxfBlock owner with IsExternalReference true gives External, and any
			// other non-null owner, including a non-external block, gives Owned.
			if (Owner != null)
			{
				DxfBlock block = Owner as DxfBlock;
				if (block != null && block.IsExternalReference)
					ownerFlags = OwnerFlags.External;
				else
					ownerFlags = OwnerFlags.Owned;
			}
			return ownerFlags;
		}

		internal virtual void ReadDwgHandle(DwgEntityReader reader)
		{
			DwgBitReader stream = reader.CurrentStream;
			byte kind = stream.ReadByte();
			// 0 reads a reference; 1 reads a reference, then handle text; 2 parses an owner handle
			// and registers it with the context for resolution; 3 does the same and then parses
			// the external handle text. Any other value throws.
			switch (kind)
			{
				case 0:
					reader.ReadObjectReference(
						(reference) => ownerReference = reference);
					return;
				case 1:
					reader.ReadObjectReference(
						(reference) => ownerReference = reference);
					string handleText = stream.ReadString();
					Handle = DxfHandledObject.Parse(handleText);
					return;
				case 2:
					ulong ownerHandle = DxfHandledObject.Parse(stream.ReadString());
					reader.Context.AddReferenceResolution(ownerHandle,
						(reference) => ownerReference = reference);
					return;
				case 3:
					ulong externalOwnerHandle = DxfHandledObject.Parse(stream.ReadString());
					reader.Context.AddReferenceResolution(externalOwnerHandle,
						(reference) => ownerReference = reference);
					string externalHandleText = stream.ReadString();
					Handle = DxfHandledObject.Parse(externalHandleText);
					return;
				default:
					throw new Exception();
			}
		}

		internal void ReadOwnerHandle(DxfReader reader)
		{
			// A value of 1 selects the external layout, owner at 341 then handle at 301. Any other
			// value reads the owner from 331 and leaves Handle unchanged.
			if (reader.ReadShort(71) == 1)
			{
				reader.ReadHandleWithAction(341,
					(reference) => ownerReference = reference);
				Handle = reader.ReadHandle(301);
				return;
			}
			reader.ReadHandleWithAction(331, (reference) => ownerReference = reference);
		}

		public virtual IGraphCloneable Clone(CloneContext context)
		{
			// Reusing an existing clone means an owner shared by several objects is cloned only
			// once per context.
			OwnedHandledObject clone = (OwnedHandledObject)context.GetExistingClone(this);

			if (clone == null)
			{
				clone = new OwnedHandledObject();
				// Registering before CopyFrom means a path that leads back to this object during
				// copying finds this clone instead of starting another.
				context.RegisterClone(this, clone);
				clone.CopyFrom(this, context);
			}
			return clone;
		}

		public virtual void CopyFrom(OwnedHandledObject other, CloneContext context)
		{
			Handle = other.Handle;
			// The owner reference goes through the context, so it maps to the cloned owner when
			// one exists. Handle is copied as a plain value.
			ownerReference = (DxfObjectReference)(object)context.Clone(other.ownerReference);
		}
	}
}
