using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Combination of an object reference with the type of reference to an object.
	/// </summary>
	public class DxfTypedObjectReference
	{
		/// <summary>
		/// Initializes a new instance of DxfTypedObjectReference. The reference instance is
		/// initially set to <see cref="DxfObjectReference.Null"/> and the <see cref="DxfTypedObjectReference.ReferenceType"/>
		/// is initially set to its default value.
		/// </summary>
		internal DxfTypedObjectReference()
		{ }

		/// <summary>
		/// Initializes a new instance of DxfTypedObjectReference, with initial reference
		/// instance the <see cref="DxfObjectReference.Null"/> object.
		/// </summary>
		internal DxfTypedObjectReference(ReferenceType referenceType)
		{
			this.referenceType = referenceType;
		}

		/// <summary>
		/// Initializes a new instance of DxfTypedObjectReference, with the given
		/// <paramref name="referenceType"/> and referred to object
		/// <paramref name="objectReference"/>.
		/// </summary>
		public DxfTypedObjectReference(ReferenceType referenceType, DxfObjectReference objectReference)
		{
			this.referenceType = referenceType;
			this.objectReference = objectReference;
		}

		/// <summary>
		/// Gets the reference type that specifies which type of reference to the object
		/// identified by <see cref="ObjectReference"/>.
		/// </summary>
		public ReferenceType ReferenceType
		{
			get
			{
				return referenceType;
			}
			internal set
			{
				referenceType = value;
			}
		}

		/// <summary>
		/// Gets the referenced object reference. If not set explicitly, it will be
		/// the <see cref="DxfObjectReference.Null"/> object.
		/// </summary>
		public DxfObjectReference ObjectReference
		{
			get
			{
				return objectReference;
			}
			internal set
			{
				// Null is stored as DxfObjectReference.Null, so the getter never returns null and
				// Clone needs no null check.
				objectReference = value != null ? value : DxfObjectReference.Null;
			}
		}

		/// <summary>
		/// Used while reading: the stored handle is kept and becomes a reference only when
		/// ResolveReferences runs with the builder.
		/// </summary>
		internal ReferenceLinker CreateLinker(ulong handle)
		{
			return new ReferenceLinker(this) { handle = handle };
		}

		public DxfTypedObjectReference Clone(CloneContext cloneContext)
		{
			// The reference type is copied as is; the reference is cloned through the clone
			// context.
			return new DxfTypedObjectReference(referenceType,
				(DxfObjectReference)objectReference.Clone(cloneContext)
			);
		}

		private ReferenceType referenceType;
		/// <summary>
		/// Default for both internal constructors, which leave the reference unset.
		/// </summary>
		private DxfObjectReference objectReference = DxfObjectReference.Null;

		internal class ReferenceLinker : BuilderBase
		{
			public ReferenceLinker(DxfTypedObjectReference typedReference)
			{
				this.typedReference = typedReference;
			}

			public ulong handle
			{
				get;
				set;
			}

			public void ResolveReferences(DxfReaderBase cadObjectBuilder)
			{
				// A handle with no matching object leaves ObjectReference unchanged, normally
				// DxfObjectReference.Null.
				DxfHandledObject obj = cadObjectBuilder.FindObjectByHandle(handle);
				if (obj != null)
					typedReference.ObjectReference = obj.Reference;
			}

			private DxfTypedObjectReference typedReference;
		}
	}
}
