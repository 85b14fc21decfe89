using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using Xunit;

namespace QUAVIRA.Tests.Dwg
{
	public class DwgFileTests
	{
		[Fact]
		public void WriteRefusesWithoutALicence()
		{
			// The licence message is a hidden string (StringTable): its lookup fails here.
			MemoryStream stream = new MemoryStream();
			Exception e = Assert.ThrowsAny<Exception>( () => DwgWriter.Write( stream, new DxfModel() ) );
			Assert.Contains( "LicenseChecker.LoadLicense", e.StackTrace );
			Assert.Equal( 0, stream.Length );
		}

		public static TheoryData<byte[]> FilesNotRead()
		{
			byte[] version2007 = new byte[256];
			Encoding.ASCII.GetBytes( "AC1021" ).CopyTo( version2007, 0 );
			return new TheoryData<byte[]> { Encoding.ASCII.GetBytes( "  0\nSECTION\n  2\nHEADER\n" ), version2007 };
		}

		/// <summary>
		/// A DXF file and a 2007 DWG file (whose pages no standing class decompresses).
		/// </summary>
		[Theory]
		[MemberData( nameof( FilesNotRead ) )]
		public void FilesNotReadThrowDxfException( byte[] file )
		{
			string path = Path.GetTempFileName();
			File.WriteAllBytes( path, file );
			Assert.Throws<DxfException>( () => DwgReader.Read( path ) );
			File.Delete( path );
		}
	}
}
