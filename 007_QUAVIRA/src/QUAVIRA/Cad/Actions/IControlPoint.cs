using QUAVIRA.Math;

namespace QUAVIRA.Cad.Actions
{
	/// <summary>
	/// How a control point is shown.
	/// </summary>
	public enum PointDisplayType
	{
		/// <summary>A small square.</summary>
		Default
	}

	/// <summary>
	/// A point of an entity that can be picked and moved.
	/// </summary>
	public interface IControlPoint
	{
		/// <summary>
		/// Moves the point of <paramref name="entity"/> to <paramref name="value"/>.
		/// </summary>
		void SetValue( object entity, Point3D value );

		/// <summary>
		/// The point of <paramref name="entity"/>.
		/// </summary>
		Point3D GetValue( object entity );

		/// <summary>
		/// What the point is.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// How it is shown.
		/// </summary>
		PointDisplayType DisplayType { get; }
	}

	/// <summary>
	/// The control points of an entity (world coordinates), by index.
	/// </summary>
	public interface IControlPointCollection
	{
		/// <summary>
		/// Moves point <paramref name="index"/>.
		/// </summary>
		void Set( int index, Point3D controlPoint );

		/// <summary>
		/// Point <paramref name="index"/>.
		/// </summary>
		Point3D Get( int index );

		/// <summary>
		/// What point <paramref name="index"/> is.
		/// </summary>
		string GetDescription( int index );

		/// <summary>
		/// How point <paramref name="index"/> is shown.
		/// </summary>
		PointDisplayType GetDisplayType( int index );

		/// <summary>
		/// The number of points.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Whether points can't be added or removed.
		/// </summary>
		bool IsCountFixed { get; }

		/// <summary>
		/// Adds a point before <paramref name="index"/>.
		/// </summary>
		void Insert( int index );

		/// <summary>
		/// Removes point <paramref name="index"/>.
		/// </summary>
		void RemoveAt( int index );
	}
}
