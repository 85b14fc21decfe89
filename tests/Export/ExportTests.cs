using QUAVIRA.Cad.Base;
using QUAVIRA.Math;
using Xunit;

namespace QUAVIRA.Tests.Export
{
	public class ExportTests
	{
		[Fact]
		public void GetScaleTransformMapsTheBoundsCornersToThePageCorners()
		{
			// A 200 by 100 box onto a 400 by 200 page area whose Y runs down.
			Point3D from1 = new Point3D( 0, 0, 0 ), from2 = new Point3D( 200, 100, 0 ), fromCenter = new Point3D( 100, 50, 0 );
			Point3D to1 = new Point3D( 20, 280, 0 ), to2 = new Point3D( 420, 80, 0 ), toCenter = new Point3D( 220, 180, 0 );
			Matrix4D transform = DxfUtil.GetScaleTransform( from1, from2, fromCenter, to1, to2, toCenter, out double scale );
			Assert.Equal( 2, scale, 9 );
			Assert.Equal( to1, transform.Transform( from1 ) );
			Assert.Equal( to2, transform.Transform( from2 ) );
			Assert.Equal( transform, DxfUtil.GetScaleTransform( from1, from2, fromCenter, to1, to2, toCenter ) );
		}
	}
}
