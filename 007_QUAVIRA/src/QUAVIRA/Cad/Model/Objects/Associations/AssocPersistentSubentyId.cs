/*
 * Reads and writes persistent subentity ids as DXF group codes. Create picks a subclass from a
 * class-name string, Read fills it from the reader, and Write emits the same codes in the same
 * order. The base class holds one integer under code 90. Edge adds two more code-90 integers and a
 * code-290 boolean, while Simple adds nothing to what is read or written.
 */
namespace QUAVIRA.Cad.Model.Objects.Associations
{
	public class AssocPersistentSubentyId
	{
		internal const string ClassName = "AcDbAssocPersSubentId";
		int baseValue;
		/// <summary>
		/// Only the two exact names shown are accepted. Any other string, null included, reaches
		/// the else branch and throws, so a caller never receives null.
		/// </summary>
		internal static AssocPersistentSubentyId Create(string className)
		{
			AssocPersistentSubentyId subentId = null;
			if (className == "AcDbAssocEdgePersSubentId")
			{
				subentId = new AssocPersistentSubentyId.Edge();
			}
			else if (className == "AcDbAssocSimplePersSubentId")
			{
				subentId = new AssocPersistentSubentyId.Simple();
			}
			else
			{
				throw new System.Exception("AssocPersistentSubentyId.Create: Unknown derived class " + className + ".");
			}
			return subentId;
		}
		
		internal virtual void Read(QUAVIRA.Cad.IO.DxfReader reader)
		{
			// The codes are read one after another, so this base value must come first; Write
			// emits it first too.
			baseValue = reader.ReadInt(90);
		}
		
		internal virtual void Write(QUAVIRA.Cad.IO.DxfWriter writer)
		{
			writer.WriteValue(90, baseValue);
		}
		
		public class Edge : QUAVIRA.Cad.Model.Objects.Associations.AssocPersistentSubentyId
		{
			internal new const string ClassName = "AcDbAssocEdgePersSubentId";
			int firstValue;
			int secondValue;
			bool flag;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader)
			{
				// The base value comes before the subclass fields, so the reader meets three
				// code-90 integers in a row and tells them apart only by position. Reordering Read
				// without Write breaks round-tripping.
				base.Read(reader);
				firstValue = reader.ReadInt(90);
				secondValue = reader.ReadInt(90);
				flag = reader.ReadBool(290);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
				writer.WriteValue(90, firstValue);
				writer.WriteValue(90, secondValue);
				writer.WriteValue(290, flag);
			}
		}
		
		public class Simple : QUAVIRA.Cad.Model.Objects.Associations.AssocPersistentSubentyId
		{
			internal new const string ClassName = "AcDbAssocSimplePersSubentId";
			QUAVIRA.Cad.Model.DxfSubEntityId subEntityId;
			internal override void Read(QUAVIRA.Cad.IO.DxfReader reader)
			{
				base.Read(reader);
			}
			
			internal override void Write(QUAVIRA.Cad.IO.DxfWriter writer)
			{
				base.Write(writer);
			}
		}
	}
}
