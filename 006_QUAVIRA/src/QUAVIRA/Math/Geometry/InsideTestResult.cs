using System;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Result of testing whether something lies inside a clip region. Inside and Outside combine
    /// to BothSides.
    /// </summary>
    [Flags]
    public enum InsideTestResult
    {
        /// <summary>Nothing was tested, or nothing could be decided.</summary>
        None = 0,
        Inside = 1,
        Outside = 2,
        BothSides = Inside | Outside
    }
}
