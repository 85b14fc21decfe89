/*
 * Declares internal attribute classes in four namespaces; each is either an empty marker or holds
 * one string fixed by its constructor and exposed through a read-only property. None has behavior
 * of its own. Every constructor and getter carries NoInlining, so the JIT keeps each as a separate
 * call.
 */
using System;
using System.Runtime.CompilerServices;

namespace Markers
{
    /// <summary>
    /// May be placed on assemblies and classes, at most once per target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
	internal class ClassMarkerAttribute : Attribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ClassMarkerAttribute()
		{
		}
	}
}
namespace Hints
{
    /// <summary>
    /// Only methods and constructors may carry this marker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	internal class MemberMarkerAttribute : Attribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MemberMarkerAttribute()
		{
		}
	}
}
namespace Annotations
{
    /// <summary>
    /// Covers every kind of type declaration but no members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
	internal class NamedTypeAttribute : Attribute
	{
		private string name;

		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// The property has no setter, so the name must be passed positionally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NamedTypeAttribute(string Name)
		{
			this.name = Name;
		}
	}
}
namespace Tags
{
	/// <summary>
	/// Without AttributeUsage, the defaults apply: any target, once each, inherited.
	/// </summary>
	internal class NamedAttribute : Attribute
	{
		private string name;

		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.name;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NamedAttribute(string Name)
		{
			this.name = Name;
		}
	}
}
namespace Markers
{
	internal class PlainMarkerAttribute : Attribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PlainMarkerAttribute()
		{
		}
	}
}
namespace Hints
{
	internal class HintAttribute : Attribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HintAttribute()
		{
		}
	}
}
namespace Markers
{
    /// <summary>
    /// AllowMultiple lets one assembly hold several instances, each with its own pattern.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class AssemblyPatternAttribute : Attribute
	{
		private string pattern;

		public string Pattern
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.pattern;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemblyPatternAttribute(string pattern)
		{
            this.pattern = string.Empty;
			// Pattern ends up as the argument, null included.
			this.pattern = pattern;
		}
	}
}
namespace Annotations
{
    /// <summary>
    /// Methods only, unlike MemberMarkerAttribute, which also allows constructors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
	internal class MethodMarkerAttribute : Attribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodMarkerAttribute()
		{
		}
	}
}
