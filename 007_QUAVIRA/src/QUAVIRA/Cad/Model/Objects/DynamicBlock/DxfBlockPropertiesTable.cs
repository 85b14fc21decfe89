using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Objects.DynamicBlock
{
	/// <summary>
	/// Block properties table of a dynamic block.
	/// </summary>
	public partial class DxfBlockPropertiesTable : DxfBlockSinglePointParameter
	{
		/// <summary>
		/// Gets or sets the column information.
		/// </summary>
		public DxfBlockPropertiesTableColumnDefinition[] ColumnInformation
		{
			get => columnInformation_;
			set => columnInformation_ = value;
		}

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		public DxfXRecordValue[][] Data
		{
			get => data_;
			set => data_ = value;
		}

		/// <summary>
		/// Gets or sets the data node id.
		/// </summary>
		public int[] DataNodeId
		{
			get => dataNodeId_;
			set => dataNodeId_ = value;
		}

		/// <summary>
		/// Gets or sets the description string.
		/// </summary>
		public string DescriptionString
		{
			get => descriptionString_;
			set => descriptionString_ = value;
		}

		/// <summary>
		/// Gets or sets the properties can be modified individually.
		/// </summary>
		public bool PropertiesCanBeModifiedIndividually
		{
			get => propertiesCanBeModifiedIndividually_;
			set => propertiesCanBeModifiedIndividually_ = value;
		}

		/// <summary>
		/// Gets or sets the table name.
		/// </summary>
		public string TableName
		{
			get => tableName_;
			set => tableName_ = value;
		}

		/// <summary>
		/// Gets or sets the unknown1.
		/// </summary>
		public int Unknown1
		{
			get => unknown1_;
			set => unknown1_ = value;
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
		/// Lets <paramref name="visitor"/> visit this object.
		/// </summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfBlockPropertiesTable clone = (DxfBlockPropertiesTable)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfBlockPropertiesTable();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfBlockPropertiesTable other = (DxfBlockPropertiesTable)from;
			columnInformation_ = other.columnInformation_;
			data_ = other.data_;
			dataNodeId_ = other.dataNodeId_;
			descriptionString_ = other.descriptionString_;
			propertiesCanBeModifiedIndividually_ = other.propertiesCanBeModifiedIndividually_;
			tableName_ = other.tableName_;
			unknown1_ = other.unknown1_;
			unknownFlag2_ = other.unknownFlag2_;
			unknownFlag3_ = other.unknownFlag3_;
		}

		DxfBlockPropertiesTableColumnDefinition[] columnInformation_;
		DxfXRecordValue[][] data_;
		int[] dataNodeId_;
		string descriptionString_;
		bool propertiesCanBeModifiedIndividually_;
		string tableName_;
		int unknown1_;
		bool unknownFlag2_;
		bool unknownFlag3_;
	}
}
