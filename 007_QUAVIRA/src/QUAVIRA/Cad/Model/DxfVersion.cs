namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The version of a drawing's format. The value is the DXF release number, so versions
	/// compare in the order they came out; the AC names are the $ACADVER strings of the same
	/// versions, the AutoCad names the releases that brought them.
	/// </summary>
	public enum DxfVersion : short
	{
		Unknown = 0,
		Dxf10 = 10,
		Dxf10PlusUnofficial = 11,
		Dxf12 = 12,
		Dxf13 = 13,
		Dxf14 = 14,
		Dxf15 = 15,
		Dxf18 = 18,
		Dxf21 = 21,
		Dxf24 = 24,
		Dxf27 = 27,
		Dxf32 = 32,
		AC1012 = Dxf13,
		AC1014 = Dxf14,
		AC1015 = Dxf15,
		AC1018 = Dxf18,
		AC1021 = Dxf21,
		AC1024 = Dxf24,
		AC1027 = Dxf27,
		AutoCad13 = Dxf13,
		AutoCad2000 = Dxf15,
		AutoCAD2000 = Dxf15,
		AutoCad2004 = Dxf18,
		AutoCad2007 = Dxf21,
		AutoCad2010 = Dxf24,
		AutoCad2013 = Dxf27,
	}
}
