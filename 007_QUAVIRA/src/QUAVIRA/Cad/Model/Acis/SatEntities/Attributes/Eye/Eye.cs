/*
 * Maps the eye attribute family to SAT tags by format version: from
 * AcisFormat.AcisVersion1_7_Gate21 on the eye tag is used, before it the lwd tag. Only the
 * refinement vertex template class adds fields: two entity pointers that are filled through
 * callbacks.
 */
namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Eye {
public class SatEyeAttribute : SatAttribute {
	public override string GetTag( int version ) {
		// A version exactly equal to AcisVersion1_7_Gate21 already gets the newer tag, because the
		// test is >=.
		return
			version >= AcisFormat.AcisVersion1_7_Gate21 ? TagName : TagNameOld;
	}
	public const string TagName = "eye-attrib";
	public const string TagNameOld = "lwd-attrib";
}
public class SatEyeFBodyAttribute : SatEyeAttribute {
	public override string GetTag( int version ) {
		return
			version >= AcisFormat.AcisVersion1_7_Gate21 ? TagName : TagNameOld;
	}
	public new const string TagName = "f_body-eye-attrib";
	public new const string TagNameOld = "f_body-lwd-attrib";
}
public class SatEyeFMeshAttribute : SatEyeAttribute {
	public override string GetTag( int version ) {
		return
			version >= AcisFormat.AcisVersion1_7_Gate21 ? TagName : TagNameOld;
	}
	public new const string TagName = "fmesh-eye-attrib";
	public new const string TagNameOld = "fmesh-lwd-attrib";
}
public class SatEyePointListAttribute : SatEyeAttribute {
	public override string GetTag( int version ) {
		return
			version >= AcisFormat.AcisVersion1_7_Gate21 ? TagName : TagNameOld;
	}
	public new const string TagName = "ptlist-eye-attrib";
	public new const string TagNameOld = "ptlist-lwd-attrib";
}
public class SatEyeRefinementVertexTemplateAttribute : SatEyeAttribute {
	public override string GetTag( int version ) {
		return
			version >= AcisFormat.AcisVersion1_7_Gate21 ? TagName : TagNameOld;
	}
	public new const string TagName = "ref_vt-eye-attrib";
	public new const string TagNameOld = "ref_vt-lwd-attrib";
	private SatEntity entity1;
	private SatEntity entity2;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// Each pointer read is handed to RegisterEntity together with a setter. entity1 and
		// entity2 are therefore assigned when those handlers run, not by this method; the first
		// pointer goes to entity1 and the second to entity2.
		sat.RegisterEntity( sat.ReadPointer(), new SatEntityHandler( DoSetEntity1 ) );
		sat.RegisterEntity( sat.ReadPointer(), new SatEntityHandler( DoSetEntity2 ) );
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		// The pointers are written in the same order they were read, entity1 first.
		sat.WritePointer( entity1 );
		sat.WritePointer( entity2 );
	}
	private void DoSetEntity1( SatEntity entity1 ) {
		this.entity1 = entity1;
	}
	private void DoSetEntity2( SatEntity entity2 ) {
		this.entity2 = entity2;
	}
}
}
