namespace QUAVIRA.Cad.Model.Objects.Associations
{
    /// <summary>   Values that represent the type of the geometric constraint. </summary>

	public enum GeomConstraintType
    {
        /// <summary>
        /// The numbers are the stored codes; members must keep their explicit values.
        /// </summary>
        Horizontal = 0,
        Vertical = 1,
        Parallel = 2,
        Perpendicular = 3,
        Normal = 4,
        Colinear = 5,
        Coincident = 6,
        Concentric = 7,
        Tangent = 8,
        EqualRadius = 9,
        EqualLength = 10,
        Symmetric = 11,
        G2Smooth = 12,
        Fix = 13
    }

    /// <summary>   Values that represent direction types. </summary>

	public enum DirectionType
    {
        /// <summary>
        /// Distance reads an extra line reference only for the last two values.
        /// </summary>
        NotDirected = 0,
        FixedDirection = 1,
        PerpendicularToLine = 2,
        ParallelToLine = 3
    }
    /// <summary>   Values that represent RadiusDiameterConstraintType. </summary>

	public enum RadiusDiameterConstraintType
    {
        CircleRadius = 0,
        CircleDiameter = 1,
        MinorRadius = 2,
        MajorRadius = 3
    }

    /// <summary>   Values that represent SectorType. </summary>

	public enum SectorType
    {
        ParallelAntiClockwise = 0,
        AntiParallelClockwise = 1,
        ParallelClockwise = 2,
        AntiParallelAntiClockwise = 3
    }
   
    /// <summary>   Values that represent ImplicitPointType. </summary>

	public enum ImplicitPointType : byte
    {
        /// <summary>
        /// Declared as byte, so values must stay within 0 to 255.
        /// </summary>
        StartImplicit = 0x0000,
        EndImplicit = 0x0001,
        MidImplicit = 0x0002,
        CenterImplicit = 0x0003,
        DefineImplicit = 0x0004
    }

    /// <summary>   Values that represent the soluition status. </summary>

	public enum SolutionStatus {
        /// <summary>
        /// Explicit values keep stored codes stable if members are reordered.
        /// </summary>
        WellDefined = 0,
        UnderConstrained = 1,
        OverConstrained = 2,
        Inconsistent = 3,
        NotEvaluated = 4,
        NotAvailable = 5,
        RejectedByClient = 6
    };
}
