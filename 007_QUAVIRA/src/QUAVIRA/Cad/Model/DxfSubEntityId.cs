/*
 * Pairs a subentity type with an integer index, held as two private fields.
 */
namespace QUAVIRA.Cad.Model
{
	public class DxfSubEntityId
	{
		SubentType subentType;
		int index;
	}
}
