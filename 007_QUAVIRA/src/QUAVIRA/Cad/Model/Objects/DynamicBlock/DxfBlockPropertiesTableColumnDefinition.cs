using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// A column of a block properties table.
	/// </summary>
	public partial class DxfBlockPropertiesTableColumnDefinition
	{
		/// <summary>
		/// Gets or sets the connection point.
		/// </summary>
		public DxfConnectionPoint ConnectionPoint
		{
			get => connectionPoint_;
			set => connectionPoint_ = value;
		}

		/// <summary>
		/// Gets or sets the default do not match value.
		/// </summary>
		public DxfXRecordValue DefaultDoNotMatchValue
		{
			get => defaultDoNotMatchValue_;
			set => defaultDoNotMatchValue_ = value;
		}

		/// <summary>
		/// Gets or sets the parameter.
		/// </summary>
		public DxfHandledObject Parameter
		{
			get => parameter_;
			set => parameter_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown flag1.
		/// </summary>
		public bool UnknownFlag1
		{
			get => unknownFlag1_;
			set => unknownFlag1_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown flag2.
		/// </summary>
		public bool UnknownFlag2
		{
			get => unknownFlag2_;
			set => unknownFlag2_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown flag3.
		/// </summary>
		public bool UnknownFlag3
		{
			get => unknownFlag3_;
			set => unknownFlag3_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown flag4.
		/// </summary>
		public bool UnknownFlag4
		{
			get => unknownFlag4_;
			set => unknownFlag4_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown flag5.
		/// </summary>
		public bool UnknownFlag5
		{
			get => unknownFlag5_;
			set => unknownFlag5_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown int1.
		/// </summary>
		public short UnknownInt1
		{
			get => unknownInt1_;
			set => unknownInt1_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown int2.
		/// </summary>
		public short UnknownInt2
		{
			get => unknownInt2_;
			set => unknownInt2_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown object1.
		/// </summary>
		public DxfHandledObject UnknownObject1
		{
			get => unknownObject1_;
			set => unknownObject1_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown string1.
		/// </summary>
		public string UnknownString1
		{
			get => unknownString1_;
			set => unknownString1_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown string2.
		/// </summary>
		public string UnknownString2
		{
			get => unknownString2_;
			set => unknownString2_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown value1.
		/// </summary>
		public DxfXRecordValue UnknownValue1
		{
			get => unknownValue1_;
			set => unknownValue1_ = value;
		}

		DxfConnectionPoint connectionPoint_;
		DxfXRecordValue defaultDoNotMatchValue_;
		DxfHandledObject parameter_;
		bool unknownFlag1_;
		bool unknownFlag2_;
		bool unknownFlag3_;
		bool unknownFlag4_;
		bool unknownFlag5_;
		short unknownInt1_;
		short unknownInt2_;
		DxfHandledObject unknownObject1_;
		string unknownString1_;
		string unknownString2_;
		DxfXRecordValue unknownValue1_;
	}
}
