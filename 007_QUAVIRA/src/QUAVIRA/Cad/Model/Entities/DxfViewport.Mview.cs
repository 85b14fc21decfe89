/*
 * Reads a viewport's view settings from its MVIEW extended data. Each extended data record is
 * flattened into one list of values, and the first record whose first value is the string "MVIEW"
 * is chosen. One cursor then walks that list through NextShort, NextDouble and NextCoordinates.
 * Each of these readers consumes a value even when its type doesn't match, so the order of reads
 * decides which value lands in which property. Reading stops at the first missing required group
 * and keeps whatever was already assigned; every value after the hidden-in-plot flag is read as a
 * frozen layer.
 */
using System.Collections.Generic;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	public partial class DxfViewport
	{
		/// <summary>
		/// Takes the viewport's view from its "MVIEW" extended data of application ACAD, which the
		/// DXF files keep beside the entity's own groups (the DXF reader reads the centre, size,
		/// number and order of a viewport from its groups, the view from these values): the
		/// target, direction, twist, height, centre and lens, the clipping planes, the view mode,
		/// circle zoom, snap and grid, and the frozen layers (by name, looked up in
		/// <paramref name="model"/>). A viewport without such data is left as it is.
		/// </summary>
		internal void ReadMviewExtendedData( DxfModel model )
		{
			List<IExtendedDataValue> values = null;
			foreach ( DxfExtendedData data in ExtendedDataCollection )
			{
				List<IExtendedDataValue> flat = new List<IExtendedDataValue>();
				Flatten( data.Values, flat );
				// Only the first value of each flattened record is tested, and the loop stops at
				// the first match.
				if ( flat.Count > 0 && flat[0] is DxfExtendedData.String name && name.Value == "MVIEW" )
				{
					values = flat;
					break;
				}
			}
			if ( values == null )
				return;
			// Index 0 holds the "MVIEW" name, so reading starts at 1.
			int position = 1;
			// The data version.
			NextShort( values, ref position );
			Vector3D? target = NextCoordinates( values, ref position );
			Vector3D? direction = NextCoordinates( values, ref position );
			// Both are required; if either is missing, nothing on the viewport changes.
			if ( target == null || direction == null )
				return;
			Target = new Point3D( target.Value.X, target.Value.Y, target.Value.Z );
			Direction = direction.Value;
			// The seven doubles are the twist, view height, centre X, centre Y, lens, front clip
			// and back clip, in that order; a missing one returns before any of them is assigned.
			double[] view = new double[7];
			for ( int i = 0; i < view.Length; i++ )
			{
				double? value = NextDouble( values, ref position );
				if ( value == null )
					return;
				view[i] = value.Value;
			}
			TwistAngle = view[0];
			ViewHeight = view[1];
			ViewCenter = new Point2D( view[2], view[3] );
			LensLength = view[4];
			FrontClipPlaneZValue = view[5];
			BackClipPlaneZValue = view[6];
			short? viewMode = NextShort( values, ref position );
			short? circleZoom = NextShort( values, ref position );
			if ( viewMode == null || circleZoom == null )
				return;
			// Clears only the bits that the view mode rewrites and keeps the other status flags.
			ViewportStatusFlags flags = StatusFlags & ~(ViewportStatusFlags.PerspectiveMode | ViewportStatusFlags.FrontClipping | ViewportStatusFlags.BackClipping
				| ViewportStatusFlags.UcsFollowMode | ViewportStatusFlags.FrontClippingNotAtCamera);
			flags |= (ViewportStatusFlags)( viewMode.Value & 31 );
			// For example, viewMode 5 gives PerspectiveMode true, FrontClippingActive false and
			// BackClippingActive true.
			PerspectiveMode = ( viewMode.Value & 1 ) != 0;
			FrontClippingActive = ( viewMode.Value & 2 ) != 0;
			BackClippingActive = ( viewMode.Value & 4 ) != 0;
			CircleZoomPercentage = circleZoom.Value;
			// Fast zoom, UCS icon, snap on, grid on, snap style, snap isometric pair.
			short?[] settings = new short?[6];
			// All six are read in a row, and each read advances the cursor unless the list has
			// ended, so a null entry doesn't shift the later values.
			for ( int i = 0; i < settings.Length; i++ )
				settings[i] = NextShort( values, ref position );
			SetFlag( ref flags, ViewportStatusFlags.FastZoom, settings[0] );
			if ( settings[1] != null )
			{
				// Bit 1 sets icon visibility and bit 2 sets icon at origin; a value of 2 sets only
				// the second.
				SetFlag( ref flags, ViewportStatusFlags.UcsIconVisible, (short)( settings[1].Value & 1 ) );
				SetFlag( ref flags, ViewportStatusFlags.UcsIconAtOrigin, (short)( settings[1].Value & 2 ) );
			}
			SetFlag( ref flags, ViewportStatusFlags.SnapMode, settings[2] );
			SetFlag( ref flags, ViewportStatusFlags.GridMode, settings[3] );
			SetFlag( ref flags, ViewportStatusFlags.IsometricSnapStyle, settings[4] );
			// The flags are stored before the snap values are read, so a short list still keeps
			// them.
			StatusFlags = flags;
			double[] snap = new double[7];
			for ( int i = 0; i < snap.Length; i++ )
			{
				double? value = NextDouble( values, ref position );
				if ( value == null )
					return;
				snap[i] = value.Value;
			}
			SnapAngle = snap[0];
			SnapBasePoint = new Point2D( snap[1], snap[2] );
			SnapSpacing = new Vector2D( snap[3], snap[4] );
			GridSpacing = new Vector2D( snap[5], snap[6] );
			short? hiddenInPlot = NextShort( values, ref position );
			if ( hiddenInPlot != null )
			{
				// Reloads StatusFlags because the local copy was already written back.
				flags = StatusFlags;
				SetFlag( ref flags, ViewportStatusFlags.HidePlot, hiddenInPlot );
				StatusFlags = flags;
			}
			// The frozen layers, by name.
			for ( ; position < values.Count; position++ )
			{
				DxfLayer layer = null;
				// A layer may come as a reference or as a name; a name is looked up only when a
				// model is given, and unknown names and duplicates are skipped.
				if ( values[position] is DxfExtendedData.LayerReference reference )
					layer = reference.Value;
				else if ( values[position] is DxfExtendedData.String layerName && model != null )
					layer = model.GetLayerWithName( layerName.Value );
				if ( layer != null && !FrozenLayers.Contains( layer ) )
					FrozenLayers.Add( layer );
			}
		}

		/// <summary>
		/// A null value leaves the flag as it is; a nonzero value sets it and zero clears it.
		/// </summary>
		private static void SetFlag( ref ViewportStatusFlags flags, ViewportStatusFlags flag, short? value )
		{
			if ( value == null )
				return;
			if ( value.Value != 0 )
				flags |= flag;
			else
				flags &= ~flag;
		}

		/// <summary>
		/// Nested collections are expanded in place, depth first, and bracket markers are dropped,
		/// so positions count only real values.
		/// </summary>
		private static void Flatten( DxfExtendedData.ValueCollection collection, List<IExtendedDataValue> result )
		{
			foreach ( IExtendedDataValue value in collection )
			{
				if ( value is DxfExtendedData.ValueCollection nested )
					Flatten( nested, result );
				else if ( !( value is DxfExtendedData.Bracket ) )
					result.Add( value );
			}
		}

		private static short? NextShort( List<IExtendedDataValue> values, ref int position )
		{
			if ( position >= values.Count )
				return null;
			IExtendedDataValue value = values[position++];
			if ( value is DxfExtendedData.Int16 int16 )
				return int16.Value;
			if ( value is DxfExtendedData.Int32 int32 )
				return (short)int32.Value;
			// A double is cast to short, so 2.7 gives 2.
			if ( value.ValueObject is double number )
				return (short)number;
			return null;
		}

		private static double? NextDouble( List<IExtendedDataValue> values, ref int position )
		{
			if ( position >= values.Count )
				return null;
			// Accepts a double, short or int by its ValueObject; any other type gives null after
			// advancing.
			object value = values[position++].ValueObject;
			if ( value is double number )
				return number;
			if ( value is short int16 )
				return int16;
			if ( value is int int32 )
				return int32;
			return null;
		}

		private static Vector3D? NextCoordinates( List<IExtendedDataValue> values, ref int position )
		{
			if ( position >= values.Count )
				return null;
			// Only a Coordinates value counts; the cursor advances either way.
			if ( values[position++] is DxfExtendedData.Coordinates coordinates )
				return coordinates.Value;
			return null;
		}
	}
}
