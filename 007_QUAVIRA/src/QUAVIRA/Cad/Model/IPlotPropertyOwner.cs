using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Something drawn with plot properties (colour, transparency, line type, line weight,
	/// layer) that depend on where it is drawn: an entity, or a stand-in that changes one of an
	/// entity's properties.
	/// </summary>
	public interface IPlotPropertyOwner
	{
		EntityColor GetEntityColor( DrawContext drawContext );

		byte GetAlpha( DrawContext drawContext );

		DxfLineType GetLineType( DrawContext drawContext );

		short GetLineWeight( DrawContext drawContext );

		DxfLayer GetLayer( DrawContext drawContext );
	}
}
