using System;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Actions
{
	/// <summary>
	/// Static properties and methods for dealing with <see cref="IControlPointCollection"/> instances and implementations.
	/// </summary>
	public static class ControlPointCollection
	{
		/// <summary>
		/// Collection of control points with no content.
		/// </summary>
		public static readonly IControlPointCollection Empty = EmptyControlPointCollection.Instance;

		/// <summary>
		/// Implementation of <see cref="IControlPointCollection"/> that represents no control points at all and cannot
		/// have control points added, neither inserted nor appended.
		/// </summary>
		class EmptyControlPointCollection : IControlPointCollection
		{
			/// <summary>
			/// The private constructor keeps Instance the only object, so Empty is one shared
			/// instance.
			/// </summary>
			private EmptyControlPointCollection()
			{
			}

			public void Set(int index, Math.Point3D controlPoint)
			{
				// Count is 0, so every index is out of range. These accessors throw
				// NotImplementedException instead of an index error.
				throw new NotImplementedException();
			}

			public Math.Point3D Get(int index)
			{
				throw new NotImplementedException();
			}

			public string GetDescription(int index)
			{
				throw new NotImplementedException();
			}

			public PointDisplayType GetDisplayType(int index)
			{
				throw new NotImplementedException();
			}

			public int Count
			{
				get { return 0; }
			}

			public bool IsCountFixed
			{
				get { return true; }
			}

			/// <summary>
			/// IsCountFixed is true, and structural changes throw NotSupportedException.
			/// </summary>
			public void Insert(int index)
			{
				throw new NotSupportedException();
			}

			public void RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			public static readonly IControlPointCollection Instance = new EmptyControlPointCollection();
		}
	}
}
