using System;
using System.IO;
using Microsoft.SharePoint;
using SoltaZo;
using Xunit;

namespace QUAVIRA.Tests.SoltaZo
{
	public class SoltaZoTests
	{
		private static string CreateThumbnail( SPListItem item, ref bool retry, out string log )
		{
			// A folder name without a dot: CreateThumbnail looks for the extension's dot in the
			// whole path.
			string folder = Path.Combine( Path.GetTempPath(), "soltazo" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( folder );
			TextWriter error = Console.Error;
			StringWriter captured = new StringWriter();
			Console.SetError( captured );
			try
			{
				return new LorlevoPreviewExtension().CreateThumbnail( item, 0, folder, ref retry );
			}
			finally
			{
				Console.SetError( error );
				log = captured.ToString();
				Directory.Delete( folder, true );
			}
		}

		[Fact]
		public void AnItemNameWithoutExtensionGivesNoThumbnailAndLogsTheError()
		{
			string file = Path.GetTempFileName();
			bool retry = false;
			string log;
			string result = CreateThumbnail( new SPListItem( "drawing", new SPFile( file ) ), ref retry, out log );
			File.Delete( file );
			Assert.Equal( "", result );
			Assert.False( retry );
			Assert.Contains( "ERROR: CreateThumbnailFromCAD failed", log );
		}

		[Fact]
		public void AnItemThatCannotBeReadIsRetriedAtTheNextRun()
		{
			bool retry = false;
			string log;
			string result = CreateThumbnail( new SPListItem( "plan.dwg", new SPFile( "/nonexistent/plan.dwg" ) ), ref retry, out log );
			Assert.Equal( "", result );
			Assert.True( retry );
			Assert.Contains( "Cannot read item", log );
		}
	}
}
