using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Acis.SatEntities {
	/// <summary>
	/// The use of an edge by a loop: coedges of a loop form a ring through
	/// <see cref="SatEntity.Next"/>.
	/// </summary>
	public class SatCoedge : SatGraphicalEntity {
		/// <summary>
		/// SAT identifier of this entity type.
		/// </summary>
		public const string TagName = "coedge";

		private SatEntity next_;
		private SatEntity previous_;
		private SatEntity partner_;
		private SatEntity edge_;
		private ToggleOptions.ToggleOption03 reversed_;
		private SatEntity owner_;
		private SatEntity pcurve_;

		public override string GetTag( int version ) {
			return TagName;
		}

		internal override void ReadFields( SatReaderBase reader ) {
			base.ReadFields( reader );
			reader.RegisterEntity( reader.ReadPointer(), entity => next_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => previous_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => partner_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => edge_ = entity );
			reversed_ = new ToggleOptions.ToggleOption03( reader );
			reader.RegisterEntity( reader.ReadPointer(), entity => owner_ = entity );
			reader.RegisterEntity( reader.ReadPointer(), entity => pcurve_ = entity );
		}

		internal override void WriteFields( SatWriterBase writer ) {
			base.WriteFields( writer );
			writer.WritePointer( next_ );
			writer.WritePointer( previous_ );
			writer.WritePointer( partner_ );
			writer.WritePointer( edge_ );
			writer.WriteSymbol( reversed_ );
			writer.WritePointer( owner_ );
			writer.WritePointer( pcurve_ );
		}

		/// <summary>
		/// The next coedge of the loop.
		/// </summary>
		public override SatEntity Next {
			get { return next_; }
		}

		public SatEdge Edge {
			get { return edge_ as SatEdge; }
		}

		/// <summary>
		/// Whether the coedge runs from the end of its edge to the start.
		/// </summary>
		public bool DirectionReversed {
			get { return reversed_.IsEnabled; }
		}

		/// <summary>
		/// The location where the coedge starts: the edge's start, or its end when reversed.
		/// </summary>
		public Point3D StartLocation {
			get { return ( DirectionReversed ? Edge.End : Edge.Start ).Point.Location; }
		}

		public Point3D EndLocation {
			get { return ( DirectionReversed ? Edge.Start : Edge.End ).Point.Location; }
		}
	}
}
