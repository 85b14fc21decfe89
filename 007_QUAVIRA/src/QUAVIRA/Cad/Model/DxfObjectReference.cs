namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A reference to a handled object. Every handled object holds one reference to itself
	/// (<see cref="DxfHandledObject.Reference"/>), so that all places that point at the object
	/// share it. While a drawing is read, a reference may stand for a handle only, until the
	/// object with that handle is known.
	/// </summary>
	public partial class DxfObjectReference
	{
		/// <summary>
		/// The reference to no object.
		/// </summary>
		public static readonly DxfObjectReference Null = new DxfObjectReference();

		private IDxfHandledObject value_;
		private ulong handle_;

		/// <summary>
		/// Constructs a reference to no object.
		/// </summary>
		public DxfObjectReference()
		{
		}

		/// <summary>
		/// Constructs a reference to the given object.
		/// </summary>
		public DxfObjectReference( IDxfHandledObject value )
		{
			value_ = value;
		}

		/// <summary>
		/// Constructs a reference that knows the handle of its object only.
		/// </summary>
		public DxfObjectReference( ulong handle )
		{
			handle_ = handle;
		}

		/// <summary>
		/// The referenced object, or null.
		/// </summary>
		public IDxfHandledObject Value
		{
			get { return value_; }
			internal set { value_ = value; }
		}

		/// <summary>
		/// The handle of the referenced object; the handle given at construction while the object
		/// is unknown.
		/// </summary>
		public ulong Handle
		{
			get { return value_ != null ? value_.Handle : handle_; }
		}

		/// <summary>
		/// The shared reference of the given object, or <see cref="Null"/> for null.
		/// </summary>
		public static DxfObjectReference GetReference( IDxfHandledObject value )
		{
			if ( value == null )
			{
				return Null;
			}
			DxfObjectReference reference = value.Reference;
			if ( reference == null || reference == Null )
			{
				reference = new DxfObjectReference( value );
				value.Reference = reference;
			}
			return reference;
		}

		/// <summary>
		/// The handle in hexadecimal and the type of the referenced object.
		/// </summary>
		public override string ToString()
		{
			return value_ == null ? ( handle_ == 0 ? "null" : handle_.ToString( "X" ) ) : value_.Handle.ToString( "X" ) + " " + value_.GetType().Name;
		}
	}
}
