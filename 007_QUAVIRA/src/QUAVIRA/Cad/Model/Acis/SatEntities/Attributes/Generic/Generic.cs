/*
 * Reads and writes the generic named SAT attributes. SatGenericNameAttribute holds the split,
 * merge and transform actions, a copy action from AcisVersion6_0_Gate59 on, and a name. Each
 * subclass runs the base ReadFields or WriteFields first and then adds a single value: an entity
 * pointer, a second kind of pointer, an int, a point, a double, a string or a vector. The actions
 * are ints, read with ReadEnum and written with WriteIdentifier against the same string table.
 */
using System;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes.Generic {
/// <summary>
/// Base of every named generic attribute here; its fields come before any subclass field in the
/// stream.
/// </summary>
public class SatGenericNameAttribute : SatGenericAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public const string TagName = "name_attrib-gen-attrib";
	/// <summary>
	/// Each action holds the int returned by ReadEnum for its table; actionCopy stays 0 when the
	/// version is below AcisVersion6_0_Gate59.
	/// </summary>
	private int actionSplit;
	private int actionMerge;
	private int actionTransformation;
	private int actionCopy;
	private string name;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		actionSplit = sat.ReadEnum( EnumSplitAction );
		actionMerge = sat.ReadEnum( EnumMergeAction );
		actionTransformation = sat.ReadEnum( EnumTransAction );
		// Only streams from AcisVersion6_0_Gate59 on carry a copy action; older ones go straight
		// from the transform action to the name. WriteFields applies the same test, so written
		// output matches the writer's version.
		if ( sat.Version >= AcisFormat.AcisVersion6_0_Gate59 ) {
			actionCopy = sat.ReadEnum( EnumCopyAction );
		}
		name = sat.ReadString();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		// The same table is passed as on read, and the order split, merge, transform, copy, name
		// must match ReadFields.
		sat.WriteIdentifier( EnumSplitAction, actionSplit );
		sat.WriteIdentifier( EnumMergeAction, actionMerge );
		sat.WriteIdentifier( EnumTransAction, actionTransformation );
		if ( sat.Version >= AcisFormat.AcisVersion6_0_Gate59 ) {
			sat.WriteIdentifier( EnumCopyAction, actionCopy );
		}
		sat.WriteString( name );
	}
	/// <summary>
	/// EnumSplitAction and EnumCopyAction list the same four identifiers but are separate arrays,
	/// so each action keeps its own table.
	/// </summary>
	public static readonly string[] EnumSplitAction = new string[] {
		"parent", "first_copy", "all_copies", "no_action"
	};
	public static readonly string[] EnumMergeAction = new string[] {
		"parent", "only_if_same", "delete_if_different",
		"first", "last", "no_action"
	};
	public static readonly string[] EnumCopyAction = new string[] {
		"parent", "first_copy", "all_copies", "no_action"
	};
	public static readonly string[] EnumTransAction = new string[] {
		"parent", "ignore", "no_action"
	};
}
/// <summary>
/// Adds one entity reference, stored after the base fields and the name.
/// </summary>
public class SatGenericNameEntityAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "entity_attrib-name_attrib-gen-attrib";
	private SatEntity entity;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// The pointer is passed to RegisterEntity with DoSetEntity as its handler, so entity is
		// set when that handler runs rather than here.
		sat.RegisterEntity( sat.ReadPointer(), new SatEntityHandler( DoSetEntity ) );
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WritePointer( entity );
	}
	private void DoSetEntity( SatEntity referenced ) {
		entity = referenced;
	}
}
public class SatGenericNamePointerAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "pointer_attrib-name_attrib-gen-attrib";
	private SatEntity pointer;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// This follows the same deferred pattern as the entity attribute; only the field and the
		// tag differ.
		sat.RegisterEntity( sat.ReadPointer(), new SatEntityHandler( DoSetPointer ) );
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WritePointer( pointer );
	}
	private void DoSetPointer( SatEntity pointer ) {
		this.pointer = pointer;
	}
}
public class SatGenericNameIntegerAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "integer_attrib-name_attrib-gen-attrib";
	private int val;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// A single int follows the name, read and written with no range check.
		val = sat.ReadInt();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteInt( val );
	}
}
public class SatGenericNamePositionAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "position_attrib-name_attrib-gen-attrib";
	private Point3D position;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// This is read with ReadPoint and written with WritePosition, and the two must stay paired
		// so the point round-trips.
		position = sat.ReadPoint();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WritePosition( position );
	}
}
public class SatGenericNameRealAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "real_attrib-name_attrib-gen-attrib";
	private double val;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		val = sat.ReadDouble();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteDouble( val );
	}
}
public class SatGenericNameStringAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "string_attrib-name_attrib-gen-attrib";
	private string val;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// The base name is read first, so this value is the second string in the record.
		val = sat.ReadString();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteString( val );
	}
}
public class SatGenericNameVectorAttribute : SatGenericNameAttribute {
	public override string GetTag( int version ) {
		return TagName;
	}
	public new const string TagName = "vector_attrib-name_attrib-gen-attrib";
	private Vector3D vector;
	internal override void ReadFields( SatReaderBase sat ) {
		base.ReadFields( sat );
		// Read with ReadVector and written with WriteVector, right after the name.
		vector = sat.ReadVector();
	}
	internal override void WriteFields( SatWriterBase sat ) {
		base.WriteFields( sat );
		sat.WriteVector( vector );
	}
}
}
