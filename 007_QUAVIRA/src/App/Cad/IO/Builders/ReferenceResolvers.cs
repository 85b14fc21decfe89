using System;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO.Builders
{
	/// <summary>
	/// Hands the reference of the object with a given handle to a setter once all objects are read.
	/// </summary>
	internal class ObjectReferenceResolver : BuilderBase
	{
		private readonly ulong handle_;
		private readonly Action<DxfObjectReference> setter_;

		public ObjectReferenceResolver( ulong handle, Action<DxfObjectReference> setter )
		{
			handle_ = handle;
			setter_ = setter;
		}

		public void ResolveReferences( DxfReaderBase context )
		{
			// An unknown handle leaves the reference unset.
			DxfHandledObject target = context.FindObjectByHandle( handle_ );
			if ( target != null )
				setter_( target.Reference );
		}
	}

	/// <summary>
	/// Hands a typed reference (reference type and object) to a setter once all objects are read;
	/// an unknown handle gives a typed reference to no object.
	/// </summary>
	internal class TypedReferenceResolver : BuilderBase
	{
		private readonly ReferenceType referenceType_;
		private readonly ulong handle_;
		private readonly Action<DxfObjectTypedReference> setter_;

		public TypedReferenceResolver( ReferenceType referenceType, ulong handle, Action<DxfObjectTypedReference> setter )
		{
			referenceType_ = referenceType;
			handle_ = handle;
			setter_ = setter;
		}

		public void ResolveReferences( DxfReaderBase context )
		{
			DxfHandledObject target = handle_ == 0 ? null : context.FindObjectByHandle( handle_ );
			setter_( new DxfObjectTypedReference( referenceType_, target != null ? target.Reference : DxfObjectReference.Null ) );
		}
	}
}
