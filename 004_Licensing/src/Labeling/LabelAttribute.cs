/*
 * Defines an attribute that keeps the single string passed to its constructor and returns it
 * unchanged from GetLabel; nothing else reads or changes it.
 */
using System;

namespace Labeling
{
	/// <summary>
	/// Attribute that carries a text label.
	/// </summary>
	internal class LabelAttribute : Attribute
	{
		private string label;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LabelAttribute(string label)
		{
			this.label = label;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public string GetLabel()
		{
			return this.label;
		}
	}
}
