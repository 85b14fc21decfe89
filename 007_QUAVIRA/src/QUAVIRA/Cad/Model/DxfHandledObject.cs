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
	public partial class DxfHandledObject : IDxfHandledObject, IGraphCloneable, IGraphNode
	{
		private ulong handle_;
		private DxfObjectReference reference_;
		private DxfObjectReference ownerReference_ = DxfObjectReference.Null;
		private DxfModel model_;
		private DxfDictionary extensionDictionary_;
		private List<DxfHandledObject> persistentReactors_;
		private DxfExtendedDataCollection extendedDataCollection_;

		/// <summary>
		/// A handled object of no more specific kind, such as a table's control object.
		/// </summary>
		public DxfHandledObject()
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
		/// Replaces the extended data.
		/// </summary>
		internal void SetExtendedData( DxfExtendedDataCollection extendedData )
		{
			extendedDataCollection_ = extendedData;
		}

		/// <summary>
		/// True when this object has extended data.
		/// </summary>
		public bool HasExtendedData
		{
			get { return extendedDataCollection_ != null && extendedDataCollection_.Count > 0; }
		}

		/// <summary>
		/// The class of the object in the model's class list, for the types that have one.
		/// </summary>
		public DxfClass Class { get; set; }

		/// <summary>
		/// The type of the object as DXF and DWG name it; the class name for objects without one.
		/// </summary>
		public virtual string EntityType
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// The handle in hexadecimal, as DXF writes it.
		/// </summary>
		public string HandleString
		{
			get { return HandleFormatter.Format( handle_ ); }
		}

		/// <summary>
		/// True: every handled object keeps its own list of persistent reactors.
		/// </summary>
		public bool ManagesReactors
		{
			get { return true; }
		}

		/// <summary>
		/// The number of persistent reactors.
		/// </summary>
		public int PersistentReactorCount
		{
			get { return persistentReactors_ == null ? 0 : persistentReactors_.Count; }
		}

		/// <summary>
		/// The name of the block this object lies in, through its owners; empty when it lies in
		/// none.
		/// </summary>
		public string OwnerBlockName
		{
			get
			{
				for ( IDxfHandledObject owner = OwnerObjectSoftReference; owner != null && owner != this; owner = owner.OwnerObjectSoftReference )
				{
					Tables.DxfBlock block = owner as Tables.DxfBlock;
					if ( block != null )
					{
						return block.Name;
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Creates a deep copy of this object through the clone context; each kind of object
		/// makes a copy of its own kind.
		/// </summary>
		public virtual IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfHandledObject clone = (DxfHandledObject)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfHandledObject();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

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
			Class = from.Class;
			if ( from.extendedDataCollection_ != null )
			{
				extendedDataCollection_ = (DxfExtendedDataCollection)from.extendedDataCollection_.Clone( cloneContext );
			}
		}

		/// <summary>
		/// The class of this object type in the model's class list, added when missing; null for
		/// the types every version knows.
		/// </summary>
		internal virtual DxfClass GetDxfClass( DxfModel model ) => GetOrAddClass( model );
		internal virtual DxfClass GetOrAddClass( DxfModel model ) => GetOrCreateClass( model );
		internal virtual DxfClass GetOrCreateClass( DxfModel model ) => GetOrCreateDxfClass( model );
		internal virtual DxfClass GetOrCreateDxfClass( DxfModel model ) => GetOrAddDxfClass( model );
		internal virtual DxfClass GetOrAddDxfClass( DxfModel model ) => EnsureDxfClass( model );
		internal virtual DxfClass EnsureDxfClass( DxfModel model ) => GetOrCreateSectionClass( model );
		internal virtual DxfClass GetOrCreateSectionClass( DxfModel model ) => GetOrCreateSettingsClass( model );
		internal virtual DxfClass GetOrCreateSettingsClass( DxfModel model ) => null;

		/// <summary>
		/// Tells whether the object can be written for the model's header (its version and
		/// settings).
		/// </summary>
		internal virtual bool IsEnabledInHeader( DxfModel model ) => IsAvailableInAcad2007( model );
		internal virtual bool IsAvailableInAcad2007( DxfModel model ) => IsAvailableFor( model );
		internal virtual bool IsAvailableFor( DxfModel model ) => IsAvailableIn( model );
		internal virtual bool IsAvailableIn( DxfModel model ) => SupportsModelVersion( model );
		internal virtual bool SupportsModelVersion( DxfModel model ) => true;

		/// <summary>
		/// Runs the action on this object and on every object it holds, each once.
		/// </summary>
		public void ExecuteDeep( Action<IGraphNode> action, ExecutionContext context )
		{
			ExecuteDeepInternal( action, context );
		}

		internal void ExecuteDeepInternal( Action<IGraphNode> action, ExecutionContext context )
		{
			if ( context.HandledObjects.Add( this ) )
			{
				action( this );
				ExecuteDeepHelper( action, context );
			}
		}

		/// <summary>
		/// Runs the action on the objects this object holds; the extension dictionary by default.
		/// </summary>
		protected internal virtual void ExecuteDeepHelper( Action<IGraphNode> action, ExecutionContext context )
		{
			if ( extensionDictionary_ != null )
			{
				extensionDictionary_.ExecuteDeepInternal( action, context );
			}
		}

		/// <summary>
		/// Formats handles as DXF writes them: hexadecimal, upper case.
		/// </summary>
		public static class HandleFormatter
		{
			/// <summary>
			/// The handle in hexadecimal.
			/// </summary>
			public static string Format( ulong handle )
			{
				return handle.ToString( "X" );
			}

			/// <summary>
			/// The handle a soft pointer (group 330) holds: in hexadecimal, "0" for none.
			/// </summary>
			public static string HandleInSoftPointer( ulong handle )
			{
				return Format( handle );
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
