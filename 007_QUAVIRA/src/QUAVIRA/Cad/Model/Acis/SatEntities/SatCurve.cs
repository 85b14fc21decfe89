using QUAVIRA.Cad.Model.Acis.SatEntities.Primitives.Curves;

namespace QUAVIRA.Cad.Model.Acis.SatEntities {
	/// <summary>
	/// The base of the curve entities; a curve's geometry is its primitive, which the subclass
	/// creates.
	/// </summary>
	public abstract class SatCurve : SatGraphicalEntity {
		/// <summary>
		/// SAT identifier of this entity type.
		/// </summary>
		public const string TagName = "curve";

		private IApproximatableCurve curvePrimitive_;

		/// <summary>
		/// As with <see cref="SatSurface"/>, a visited entity (the base of an entity of an unknown
		/// type) reads no primitive.
		/// </summary>
		internal override void ReadFields( SatReaderBase reader ) {
			base.ReadFields( reader );
			if ( !IsVisited ) {
				curvePrimitive_ = CreateCurvePrimitive();
				( (ISatEntity)curvePrimitive_ ).ReadFrom( reader );
			}
		}

		internal override void WriteFields( SatWriterBase writer ) {
			base.WriteFields( writer );
			if ( !IsVisited ) {
				( (ISatEntity)curvePrimitive_ ).WriteTo( writer );
			}
		}

		/// <summary>
		/// Creates the primitive of this kind of curve.
		/// </summary>
		protected abstract IApproximatableCurve CreateCurvePrimitive();

		/// <summary>
		/// Gets the curve primitive, null until the entity is read.
		/// </summary>
		public IApproximatableCurve CurvePrimitive {
			get { return curvePrimitive_; }
		}

		/// <summary>
		/// Whether the curve runs against its primitive: only an intersection curve can.
		/// </summary>
		public bool Reversed {
			get {
				SatIntCurPrimitive intCurve = curvePrimitive_ as SatIntCurPrimitive;
				return intCurve != null && intCurve.IsReversed;
			}
		}
	}
}
