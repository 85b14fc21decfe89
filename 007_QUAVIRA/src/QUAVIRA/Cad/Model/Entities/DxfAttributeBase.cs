using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of attributes and attribute definitions.
	/// </summary>
	public abstract partial class DxfAttributeBase : DxfText, IAnnotative
	{
		/// <summary>
		/// The extended data written (with the registered application) after the multiline
		/// text of an annotative attribute in a DWG file. None is known to this library, so
		/// the data is empty.
		/// </summary>
		internal static readonly byte[] MtextExtendedData = new byte[0];

		/// <summary>
		/// Gets or sets the attribute flags.
		/// </summary>
		public AttributeFlags AttributeFlags
		{
			get => attributeFlags_;
			set => attributeFlags_ = value;
		}

		/// <summary>
		/// Gets or sets the flags value.
		/// </summary>
		public byte FlagsValue
		{
			get => flagsValue_;
			set => flagsValue_ = value;
		}

		/// <summary>
		/// Gets or sets the format version.
		/// </summary>
		public byte FormatVersion
		{
			get => formatVersion_;
			set => formatVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the is annotative.
		/// </summary>
		public bool IsAnnotative
		{
			get => isAnnotative_;
			set => isAnnotative_ = value;
		}

		/// <summary>
		/// Gets or sets the lock position.
		/// </summary>
		public bool LockPosition
		{
			get => lockPosition_;
			set => lockPosition_ = value;
		}

		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		public AttributeMode Mode
		{
			get => mode_;
			set => mode_ = value;
		}

		/// <summary>
		/// Gets or sets the mtext.
		/// </summary>
		public DxfMText Mtext
		{
			get => mtext_;
			set => mtext_ = value;
		}

		/// <summary>
		/// Gets or sets the multiline mode.
		/// </summary>
		public AttributeMode MultilineMode
		{
			get => multilineMode_;
			set => multilineMode_ = value;
		}

		/// <summary>
		/// Gets or sets the registered application.
		/// </summary>
		public DxfAppId RegisteredApplication
		{
			get => registeredApplication_;
			set => registeredApplication_ = value;
		}

		/// <summary>
		/// Gets or sets the tag string.
		/// </summary>
		public string TagString
		{
			get => tagString_;
			set => tagString_ = value;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfAttributeBase other = (DxfAttributeBase)from;
			attributeFlags_ = other.attributeFlags_;
			flagsValue_ = other.flagsValue_;
			formatVersion_ = other.formatVersion_;
			isAnnotative_ = other.isAnnotative_;
			lockPosition_ = other.lockPosition_;
			mode_ = other.mode_;
			mtext_ = other.mtext_;
			multilineMode_ = other.multilineMode_;
			registeredApplication_ = other.registeredApplication_;
			tagString_ = other.tagString_;
		}

		AttributeFlags attributeFlags_;
		byte flagsValue_;
		byte formatVersion_;
		bool isAnnotative_;
		bool lockPosition_;
		AttributeMode mode_;
		DxfMText mtext_;
		AttributeMode multilineMode_;
		DxfAppId registeredApplication_;
		string tagString_;
	}
}
