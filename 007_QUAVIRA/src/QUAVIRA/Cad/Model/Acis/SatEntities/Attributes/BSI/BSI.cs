/*
 * Defines the BSI attribute base, which adds only its tag, and an entity ID attribute whose two
 * ints follow the base fields in the same order for read and write.
 */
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

	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		u = sat.ReadInt();
		id = sat.ReadInt();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteInt( u );
		sat.WriteInt( id );
	}
}
}
