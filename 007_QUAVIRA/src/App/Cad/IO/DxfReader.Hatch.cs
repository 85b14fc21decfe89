/*
 * Reads the group codes of a DXF hatch entity into a DxfHatch and its HatchBuilder. ParseHatchTag
 * handles one tag per call, and the caller keeps a pending point, the elevation flag and the
 * current gradient color between calls through ref parameters. Codes it does not handle go to
 * TryReadCommonGroup. A 91 count hands control to ReadBoundaryPaths, which requires each path to
 * start at code 92. ReadBoundaryPathData then reads that path's contents and stops at the first
 * code it does not handle.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using QUAVIRA.Cad.Drawing;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.IO.Builders;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.IO
{
	using Math = System.Math;
	public partial class DxfReader
		: IDisposable
	{
		#region Private Methods

		/// <summary>
		/// Process a hatch code.
		/// </summary>
		private bool ParseHatchTag(HatchBuilder builderDepth,
				DxfHatch hatch, ref Point3D? seedPoint,
				ref bool isElevationPointCode, ref DxfGradientColor gradientColor)
		{
			// Single tags are consumed here, and the reader advances once at the end. Branches
			// that read nested data advance the reader themselves and clear this flag, so the
			// first tag after the nested data is not skipped.
			bool movenext = true;
			switch (tagReader.GroupCode)
			{
				case 78:
					// The value is unboxed as a short and reinterpreted as unsigned, so a negative
					// stored count becomes a large count.
					ushort definitionCount = (ushort)(short)tagReader.Value;
					movenext = false; AdvanceToken();
					hatch.CreatePattern();
					hatch.Pattern.DxfReadPatternLines(this, definitionCount);
					break;
				case 91:
					int pathsCount = (int)tagReader.Value;
					movenext = false; AdvanceToken();
					ReadBoundaryPaths(builderDepth, hatch, pathsCount);
					break;
				case 10:
					// Codes 10 and 20 build a point from the pending value, or from zero if none
					// is pending. For example, 10=1.5 followed by 20=2 adds the seed point (1.5,
					// 2) and clears the pending point.
					Point3D v2 = seedPoint ?? Point3D.Zero;
					v2.X = (double)tagReader.Value;
					seedPoint = v2;
					break;
				case 20:
					Point3D v3 = seedPoint ?? Point3D.Zero;
					v3.Y = (double)tagReader.Value;
					seedPoint = v3;
					// In elevation mode the point is held back until code 30 supplies Z.
					if (isElevationPointCode)
					{
						break;
					}
					hatch.SeedPoints.Add(new Point2D(seedPoint.Value.X, seedPoint.Value.Y));
					seedPoint = null;
					break;
				case 30:
					Point3D v4 = seedPoint ?? Point3D.Zero;
					v4.Z = (double)tagReader.Value;
					seedPoint = v4;
					// Only in elevation mode does the finished point become the elevation point,
					// and the flag is cleared. In either mode the pending point is then discarded.
					if (isElevationPointCode)
					{
						isElevationPointCode = false;
						hatch.ElevationPoint = v4;
					}
					seedPoint = null;
					break;
				case 210:
					// Each component is set on a local copy and written back through the property,
					// so the other two components are kept.
					Vector3D zAxis1 = hatch.ZAxis;
					zAxis1.X = (double)tagReader.Value;
					hatch.ZAxis = zAxis1;
					break;
				case 220:
					Vector3D zAxis2 = hatch.ZAxis;
					zAxis2.Y = (double)tagReader.Value;
					hatch.ZAxis = zAxis2;
					break;
				case 230:
					Vector3D zAxis3 = hatch.ZAxis;
					zAxis3.Z = (double)tagReader.Value;
					hatch.ZAxis = zAxis3;
					break;
				case 2:
					hatch.Name = (string)tagReader.Value;
					break;
				case 71:
					short i = (short)tagReader.Value;
					// Only 1 means associative; any other value gives false.
					hatch.Associative = i == 1;
					break;
				case 75:
					hatch.HatchStyle = (HatchStyle)(short)tagReader.Value;
					break;
				case 76:
					hatch.HatchPatternType = (HatchPatternType)(ushort)(short)tagReader.Value;
					break;
				case 52:
					// Degrees are converted to radians, so 90 becomes about 1.5708.
					hatch.HatchPatternAngle = (double)tagReader.Value * (Math.PI / 180);
					break;
				case 41:
					hatch.Scale = (double)tagReader.Value;
					break;
				case 77:
					short j = (short)tagReader.Value;
					hatch.IsDouble = j == 1;
					break;
				case 47:
					hatch.PixelSize = (double)tagReader.Value;
					break;
				case 450:
					// The gradient object is created on the first gradient code, so a hatch with
					// no gradient codes keeps a null ColorGradient.
					EnsureColorGradient(hatch);
					hatch.ColorGradient.Enabled = (int)tagReader.Value != 0;
					break;
				case 451:
					EnsureColorGradient(hatch);
					hatch.ColorGradient.Reserved1 = (int)tagReader.Value;
					break;
				case 460:
					EnsureColorGradient(hatch);
					hatch.ColorGradient.Angle = (double)tagReader.Value;
					break;
				case 461:
					EnsureColorGradient(hatch);
					hatch.ColorGradient.Shift = (double)tagReader.Value;
					break;
				case 452:
					EnsureColorGradient(hatch);
					hatch.ColorGradient.IsSingleColorGradient = (int)tagReader.Value != 0;
					break;
				case 462:
					EnsureColorGradient(hatch);
					hatch.ColorGradient.ColorTint = (double)tagReader.Value;
					break;
				case 453:
					EnsureColorGradient(hatch);
					int gradientColorCount = (int)tagReader.Value;
					break;
				case 463:
					EnsureColorGradient(hatch);
					// Each 463 starts a new gradient color and remembers it. The 63 or 421 codes
					// that follow then set that color.
					gradientColor = new DxfGradientColor { Value = (double)tagReader.Value };
					hatch.ColorGradient.GradientColors.Add(gradientColor);
					break;
				case 63:
					// Before any 463 has been read, this code is left to the common group handler,
					// and its result is returned unchanged.
					if (gradientColor == null)
					{
						return TryReadCommonGroup(builderDepth);
					}
					short index = (short)tagReader.Value;
					gradientColor.Color = Color.CreateFromColorIndex(index);
					break;
				case 421:
					if (gradientColor == null)
					{
						return TryReadCommonGroup(builderDepth);
					}
					int color = (int)tagReader.Value;
					gradientColor.Color = Color.CreateFromRgb(color);
					break;
				case 470:
					EnsureColorGradient(hatch);
					hatch.ColorGradient.Name = (string)tagReader.Value;
					break;
				default:
					return TryReadCommonGroup(builderDepth);
			}
			if (movenext)
			{
				AdvanceToken();
			}
			return true;
		}

		private static void EnsureColorGradient(DxfHatch hatch)
		{
			if (hatch.ColorGradient == null)
			{
				hatch.ColorGradient = new DxfColorGradient();
			}
		}

		/// <summary>
		/// Process code after hatch counts group code of boundary path.
		/// </summary>
		private void ReadBoundaryPaths(HatchBuilder builderDepth, DxfHatch hatch, int pathsCount)
		{
			for (int i = 0; i < pathsCount; i++)
			{
				// The reader must sit on the 92 tag of each path; any other code aborts the read
				// with an exception.
				if (tagReader.GroupCode != 92)
				{
					throw new Exception(StringLookup.GetString(77003) + tagReader.GroupCode);
				}
				var path = new DxfHatch.BoundaryPath();
				BoundaryPathBuilder boundaryPathBuilder = new BoundaryPathBuilder(path);
				builderDepth.Paths.Add(boundaryPathBuilder);
				// The 92 value is a set of path type flags.
				path.Type = (BoundaryPathType)(int)tagReader.Value;
				ReadBoundaryPathData(boundaryPathBuilder, path);
				hatch.BoundaryPaths.Add(path);
			}
		}

		private void ReadBoundaryPathData(BoundaryPathBuilder builderDepth, DxfHatch.BoundaryPath boundaryPath)
		{
			// When the Polyline flag is set, the reader moves past the 92 tag and reads the
			// polyline data. Otherwise it only skips the 92 tag.
			if ((boundaryPath.Type & BoundaryPathType.Polyline) == BoundaryPathType.Polyline)
			{
				boundaryPath.PolylineData = new DxfHatch.BoundaryPath.Polyline();
				AdvanceToken();
				boundaryPath.PolylineData.DxfReadProperties(this);
			}
			else
			{
				AdvanceToken();
			}
			// The loop reads edges (93), skips the 97 count and collects each 330 handle. It
			// leaves the first other code unread so the caller can handle it.
			bool goodGohan = true;
			do
			{
				switch (tagReader.GroupCode)
				{
					case 93:
						int edgeCount = (int)tagReader.Value;
						AdvanceToken();
						boundaryPath.DxfReadEdgesProperties(edgeCount, this);
						break;
					case 97:
						AdvanceToken();
						break;
					case 330:
						builderDepth.AddBoundaryHandle((ulong)tagReader.Value);
						AdvanceToken();
						break;
					default:
						goodGohan = false;
						break;
				}
			} while (goodGohan);
		}

		#endregion
	}
}
