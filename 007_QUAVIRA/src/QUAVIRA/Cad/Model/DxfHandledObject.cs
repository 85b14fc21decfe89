using System;
using System.Collections.Generic;
using System.Globalization;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Base class of every object of a drawing that has a handle: the entities, the table records
	/// and the non-graphical objects. It holds the handle, the soft reference to its owner, the
	/// extension dictionary, the persistent reactors and the extended data, and clones through a
	/// <see cref="CloneContext"/>.
	/// </summary>
	public abstract partial class DxfHandledObject : IDxfHandledObject, IGraphCloneable
	{
		private ulong handle_;
		private DxfObjectReference reference_;
		private DxfObjectReference ownerReference_ = DxfObjectReference.Null;
		private DxfModel model_;
		private DxfDictionary extensionDictionary_;
		private List<DxfHandledObject> persistentReactors_;
		private DxfExtendedDataCollection extendedDataCollection_;

		protected DxfHandledObject()
		{
		}

		/// <summary>
		/// The handle, unique in the model; 0 while the object has none.
		/// </summary>
		public ulong Handle
		{
			get { return handle_; }
		}

		/// <summary>
		/// Sets the handle.
		/// </summary>
		public void SetHandle( ulong handle )
		{
			handle_ = handle;
		}

		/// <summary>
		/// Sets the handle from its hexadecimal text.
		/// </summary>
		public void SetHandle( string handle )
		{
			handle_ = Parse( handle );
		}

		/// <summary>
		/// The reference shared by everything that points at this object.
		/// </summary>
		public DxfObjectReference Reference
		{
			get
			{
				if ( reference_ == null )
				{
					reference_ = new DxfObjectReference( this );
				}
				return reference_;
			}
			set { reference_ = value; }
		}

		/// <summary>
		/// The owner of this object (soft pointer), or null.
		/// </summary>
		public IDxfHandledObject OwnerObjectSoftReference
		{
			get { return ownerReference_.Value; }
		}

		/// <summary>
		/// The reference to the owner.
		/// </summary>
		internal DxfObjectReference OwnerReference
		{
			get { return ownerReference_; }
			set { ownerReference_ = value ?? DxfObjectReference.Null; }
		}

		/// <summary>
		/// Sets the owner of this object.
		/// </summary>
		public virtual void SetOwnerObjectSoftReference( IDxfHandledObject owner )
		{
			ownerReference_ = DxfObjectReference.GetReference( owner );
		}

		/// <summary>
		/// The model this object belongs to: the model that gave it its handle, else its owner's.
		/// </summary>
		public DxfModel Model
		{
			get
			{
				if ( model_ != null )
				{
					return model_;
				}
				DxfHandledObject owner = ownerReference_.Value as DxfHandledObject;
				return owner == null || owner == this ? null : owner.Model;
			}
			internal set { model_ = value; }
		}

		/// <summary>
		/// The extension dictionary, or null.
		/// </summary>
		public DxfDictionary ExtensionDictionary
		{
			get { return extensionDictionary_; }
			set
			{
				extensionDictionary_ = value;
				if ( value != null )
				{
					value.SetOwnerObjectSoftReference( this );
				}
			}
		}

		/// <summary>
		/// The objects that react on changes of this object.
		/// </summary>
		public IList<DxfHandledObject> PersistentReactors
		{
			get
			{
				if ( persistentReactors_ == null )
				{
					persistentReactors_ = new List<DxfHandledObject>();
				}
				return persistentReactors_;
			}
		}

		/// <summary>
		/// True when this object has persistent reactors.
		/// </summary>
		public bool HasPersistentReactors
		{
			get { return persistentReactors_ != null && persistentReactors_.Count > 0; }
		}

		/// <summary>
		/// Adds a persistent reactor once.
		/// </summary>
		public void AddPersistentReactor( DxfHandledObject reactor )
		{
			if ( reactor != null && !PersistentReactors.Contains( reactor ) )
			{
				persistentReactors_.Add( reactor );
			}
		}

		/// <summary>
		/// Removes a persistent reactor.
		/// </summary>
		public bool RemovePersistentReactor( DxfHandledObject reactor )
		{
			return persistentReactors_ != null && persistentReactors_.Remove( reactor );
		}

		/// <summary>
		/// The extended data, per application.
		/// </summary>
		public DxfExtendedDataCollection ExtendedDataCollection
		{
			get
			{
				if ( extendedDataCollection_ == null )
				{
					extendedDataCollection_ = new DxfExtendedDataCollection();
				}
				return extendedDataCollection_;
			}
		}

		/// <summary>
		/// True when this object has extended data.
		/// </summary>
		public bool HasExtendedData
		{
			get { return extendedDataCollection_ != null && extendedDataCollection_.Count > 0; }
		}

		/// <summary>
		/// Creates a deep copy of this object through the clone context.
		/// </summary>
		public abstract IGraphCloneable Clone( CloneContext cloneContext );

		/// <summary>
		/// Copies the given object into this one. The handle stays: a clone gets its own when it
		/// is added to a model. The owner is taken over only when the clone stays in the same
		/// model or the context clones exactly.
		/// </summary>
		public virtual void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			if ( cloneContext.CloneExact )
			{
				handle_ = from.handle_;
			}
			if ( from.extensionDictionary_ != null )
			{
				ExtensionDictionary = (DxfDictionary)from.extensionDictionary_.Clone( cloneContext );
			}
			if ( from.persistentReactors_ != null )
			{
				persistentReactors_ = new List<DxfHandledObject>( from.persistentReactors_.Count );
				foreach ( DxfHandledObject reactor in from.persistentReactors_ )
				{
					// A reactor that is not cloned in this operation is left out, unless the copy
					// stays in the source model where the reactor lives.
					DxfHandledObject clone = (DxfHandledObject)cloneContext.GetExistingClone( reactor );
					if ( clone != null )
					{
						persistentReactors_.Add( clone );
					}
					else if ( cloneContext.SourceModel == cloneContext.TargetModel )
					{
						persistentReactors_.Add( reactor );
					}
				}
			}
			if ( from.extendedDataCollection_ != null )
			{
				extendedDataCollection_ = (DxfExtendedDataCollection)from.extendedDataCollection_.Clone( cloneContext );
			}
		}

		/// <summary>
		/// Parses a handle written in hexadecimal; empty text gives 0.
		/// </summary>
		public static ulong Parse( string handle )
		{
			if ( string.IsNullOrEmpty( handle ) )
			{
				return 0;
			}
			return ulong.Parse( handle.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// The type and the handle in hexadecimal.
		/// </summary>
		public override string ToString()
		{
			return GetType().Name + " " + handle_.ToString( "X" );
		}
	}
}
