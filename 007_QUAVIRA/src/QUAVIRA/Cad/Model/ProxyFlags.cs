using System;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// What an application may do with an object of a class whose own application is missing
	/// (DXF group 90 of a class).
	/// </summary>
	[Flags]
	public enum ProxyFlags
	{
		None = 0,
		EraseAllowed = 1,
		TransformAllowed = 2,
		ColorChangeAllowed = 4,
		LayerChangeAllowed = 8,
		LinetypeChangeAllowed = 16,
		LinetypeScaleChangeAllowed = 32,
		VisibilityChangeAllowed = 64,
		CloningAllowed = 128,
		LineweightChangeAllowed = 256,
		PlotStyleNameChangeAllowed = 512,
		AllOperationsAllowed = 1023,
		All = AllOperationsAllowed,
		DisablesProxyWarningDialog = 1024,
		EntityCompleteShapeIs3DSolidBR = 2048,
		R13FormatProxy = 32768,
	}
}
