namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.BSI {
public class SatBSIAttribute : SatAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public const string TagName = "bsiattrib";
}
public class SatBSIEntityIDAttribute : SatBSIAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "entityId-bsiattrib";
	private int u;
	private int id;

	/// <summary>
	/// The two integers are read and written in the same order, u before id.
	/// </summary>
	internal override void ReadData( SatReaderBase sat ) {
		base.ReadData( sat );
		u = sat.ReadInt32();
		id = sat.ReadInt32();
	}
	internal override void WriteData( SatWriter sat ) {
		base.WriteData( sat );
		sat.WriteInt32( u );
		sat.WriteInt32( id );
	}
}
}
