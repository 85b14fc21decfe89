using System.Collections.Generic;
using System;
using QUAVIRA.Cad.Base;
using QUAVIRA.Math;
using System.Text;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.Model.Entities {
	/// <summary>
	/// A color gradient definition.
	/// </summary>
	public class DxfColorGradient {
		#region Construction

		/// <summary>
		/// A gradient that is off and has no colours, written where a hatch has none.
		/// </summary>
		public static readonly DxfColorGradient Empty = new DxfColorGradient();

		/// <summary>
		/// Creates an empty DxfColorGradient.
		/// </summary>
		public DxfColorGradient() {
		}

		/// <summary>
		/// Creates an empty DxfColorGradient with the specified name.
		/// </summary>
		public DxfColorGradient( string name ) {
			this.name = StringLookup.GetString(39632);
			gradientColorList = new List<DxfGradientColor>();
			this.name = name ?? string.Empty;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the name (or description) of the gradient.
		/// </summary>
		public string Name {
			get { return name; }
			// Null is stored as an empty string.
			set { name = value ?? string.Empty; }
		}

		/// <summary>
		/// True if the gradient is enabled, false otherwise.
		/// </summary>
		public bool Enabled {
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Gets or sets a reserved value.
		/// </summary>
		public int Reserved1 {
			get { return reserved1; }
			set { reserved1 = value; }
		}

		/// <summary>
		/// Gets or sets the angle of the gradient.
		/// </summary>
		public double Angle {
			get { return angle; }
			set { angle = value; }
		}

		/// <summary>
		/// Gets or sets the shift.
		/// </summary>
		public double Shift {
			get { return shift; }
			set { shift = value; }
		}

		/// <summary>
		/// Gets or sets whether the gradient uses a single color.
		/// </summary>
		public bool IsSingleColorGradient {
			get { return singleColorGradient; }
			set { singleColorGradient = value; }
		}

		/// <summary>
		/// Gets or sets the color tint of the gradient.
		/// </summary>
		public double ColorTint {
			get { return colorTint; }
			set { colorTint = value; }
		}

		/// <summary>
		/// Gets the list of gradient stops.
		/// </summary>
		public List<DxfGradientColor> GradientColors {
			// Returns the live list, so adding or removing stops through it changes this gradient
			// directly.
			get { return gradientColorList; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Clones this ColorGradient.
		/// </summary>
		public DxfColorGradient Clone() {
			DxfColorGradient result = new DxfColorGradient();
			// The new gradient starts from the parameterless constructor's values, and CopyFrom
			// then replaces all of them.
			result.CopyFrom( this );
			return result;
		}

		/// <summary>
		/// Copies the data of the argument to this ColorGradient.
		/// </summary>
		public void CopyFrom( DxfColorGradient from ) {
			// from must not be null. Every field is overwritten, including the name.
			name = from.name;
			enabled = from.enabled;
			reserved1 = from.reserved1;
			angle = from.angle;
			shift = from.shift;
			singleColorGradient = from.singleColorGradient;
			colorTint = from.colorTint;
			// Existing stops are dropped first, so afterwards this gradient holds exactly the
			// source's stops, not a merge.
			gradientColorList.Clear();
			// Each stop is cloned rather than shared, so editing the copy's stops leaves the
			// source untouched. Stop order is kept.
			foreach ( DxfGradientColor gradientColor in from.gradientColorList )
				gradientColorList.Add( gradientColor.Clone() );
		}

		/// <summary>
		/// Returns the name of the gradient.
		/// </summary>
		public override string ToString() {
			return name;
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// Gets whether the gradient name is one of a fixed set of recognized names.
		/// </summary>
		internal bool IsStandardName {
			get {
				// Comparison is culture-invariant and ignores case, so a name read in any casing
				// matches and the result does not change with the current culture.
				return string.Compare( name, StringLookup.GetString(39641), StringComparison.InvariantCultureIgnoreCase ) == 0
					|| string.Compare( name, StringLookup.GetString(39631), StringComparison.InvariantCultureIgnoreCase ) == 0
					|| string.Compare( name, StringLookup.GetString(39602), StringComparison.InvariantCultureIgnoreCase ) == 0
					|| string.Compare( name, StringLookup.GetString(39588), StringComparison.InvariantCultureIgnoreCase ) == 0
					|| string.Compare( name, StringLookup.GetString(39571), StringComparison.InvariantCultureIgnoreCase ) == 0
					|| string.Compare( name, StringLookup.GetString(39580), StringComparison.InvariantCultureIgnoreCase ) == 0
					;
			}
		}

		#endregion

		/// <summary>
		/// One shared instance. Any change made through it is seen by every user of Default.
		/// </summary>
		internal static readonly DxfColorGradient Default = new DxfColorGradient();

		#region Fields

		private string name = StringLookup.GetString(39639);
		private bool enabled;
		private int reserved1;
		private double angle;
		private double shift;
		private bool singleColorGradient;
		private double colorTint;
		private List<DxfGradientColor> gradientColorList = new List<DxfGradientColor>();

		#endregion

		#region Name

		/// <summary>
		/// Gradient names recognized by AutoCAD.
		/// </summary>
		public static class Names {
			public const string Linear = "LINEAR";
			public const string Spherical = "SPHERICAL";
			public const string InverseSpherical = "INVSPHERICAL";
			public const string Cylinder = "CYLINDER";
			public const string InverseCylinder = "INVCYLINDER";
			public const string HemiSpherical = "HEMISPHERICAL";
			public const string InverseHemiSpherical = "INVHEMISPHERICAL";
			public const string Curved = "CURVED";
			public const string InverseCurved = "INVCURVED";
		}

		#endregion
	}
}
