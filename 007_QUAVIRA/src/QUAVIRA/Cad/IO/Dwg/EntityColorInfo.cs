/*
 * Mutable carrier for an entity's color, its transparency and one boolean flag, all settable after
 * construction.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO.Dwg
{
	/// <summary>
	/// Entity color and transparency holder class.
	/// </summary>
	internal class EntityColorInfo
	{
		private EntityColor color;
		private Transparency transparency;
		private bool isEnabled;

		public EntityColorInfo( EntityColor color, Transparency transparency, bool colorWasFlagBased )
		{
			this.color = color;
			this.transparency = transparency;
			// The value passed as colorWasFlagBased is what IsEnabled reports.
			this.isEnabled = colorWasFlagBased;
		}

		public EntityColor Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}

		public Transparency Transparency
		{
			get
			{
				return transparency;
			}
			set
			{
				transparency = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}

		public override string ToString()
		{
			// Each field is preceded by a label string looked up by id.
			return global::StringLookup.GetString(77884) + color
				+ global::StringLookup.GetString(77860) + transparency
				+ global::StringLookup.GetString(77843) + isEnabled;
		}
	}
}
