/*
 * Exposes one shared instance of each of four clip-operation rule sets as static readonly fields,
 * so a caller picks behaviour by handing one of them over wherever an IGarlaviaClipOperation is
 * expected. Each nested class answers the same questions from side bytes and boolean states: how a
 * meeting of two edges is classified, whether an edge contributes under non-zero or even-odd fill,
 * whether overlapping edges may cross, and what side an output polygon gets. None of the classes
 * holds fields, so the instances can be shared freely with no required order of calls.
 */
using System;
using QUAVIRA.Math.Geometry.GarlaviaClipping;

namespace QUAVIRA.Math.Geometry
{
    /// <summary>
    /// Provides the implementations of the <see cref="IGarlaviaClipOperation"/> interface for the four clip operations: Intersection, Difference, Union and Xor (exclusive or). 
    /// </summary>
    public static class GarlaviaClipOperation
    {
        /// <summary>
        /// <see cref="IGarlaviaClipOperation"/> implementation for the Intersection clip operation.
        /// </summary>
        public static readonly IGarlaviaClipOperation Intersection = new IntersectionOperation(
        );

        /// <summary>
        /// <see cref="IGarlaviaClipOperation"/> implementation for the Union clip operation.
        /// </summary>
        public static readonly IGarlaviaClipOperation Union = new UnionOperation(
        );

        /// <summary>
        /// <see cref="IGarlaviaClipOperation"/> implementation for the Difference clip operation.
        /// </summary>
        public static readonly IGarlaviaClipOperation Difference = new DifferenceOperation(
        );

        /// <summary>
        /// <see cref="IGarlaviaClipOperation"/> implementation for the Xor (exclusive or) clip operation.
        /// </summary>
        public static readonly IGarlaviaClipOperation ExclusiveOr = new ExclusiveOrOperation(
        );

        #region  Intersection

        /// <summary>
        /// Keeps edges whose flag is true, lets overlapping edges never cross, leaves the subject
        /// region unreversed and passes output sides through unchanged, ignoring the inverse flag.
        /// </summary>
        internal class IntersectionOperation : IGarlaviaClipOperation
        {
            public bool SubjectRegionReversed => false;

            /// <summary>
            /// Equal states always give LeftAndRightIntersection whatever the sides. Otherwise
            /// equal sides give Left when side2 is 1 and Right for any other value, and differing
            /// sides give LocalMaximum when side2 is 1 and LocalMinimum otherwise; sides 2 and 1
            /// with states true and false yield LocalMaximum.
            /// </summary>
            public IntersectionType GetIntersectionType(byte side1, bool state1, byte side2, bool state2)
            {
                if (state1 == state2)
                    return IntersectionType.LeftAndRightIntersection;
                if (side1 == side2)
                    return side2 == 1 ? IntersectionType.LeftIntersection : IntersectionType.RightIntersection;
                return side2 == 1 ? IntersectionType.LocalMaximum : IntersectionType.LocalMinimum;
            }

            public bool IsEdgeContributingFillModeNonZero(bool value)
            {
                return value;
            }

            public bool IsEdgeContributingFillModeEvenOdd(bool value)
            {
                return value;
            }

            public bool LetOverlappingEdgesNotCross(byte side1, byte side2)
            {
                return true;
            }

            public bool AreSameSide(byte side1, byte side2)
            {
                return side1 == side2;
            }

            public bool IsLeftAndRightIntersection(byte side1, byte side2)
            {
                return side1 == side2;
            }

            public byte GetOutputPolygonSide(byte s, bool inverse)
            {
                return s;
            }
        }

        #endregion

        #region Union

        internal class UnionOperation : IGarlaviaClipOperation
        {
            public bool SubjectRegionReversed => false;

            /// <summary>
            /// Equal states with equal sides throw instead of returning, while equal states with
            /// different sides give LeftAndRightIntersection. With differing states the choices
            /// mirror Intersection: side2 of 1 gives Right for equal sides and LocalMinimum for
            /// different ones, so sides 2 and 1 yield LocalMinimum.
            /// </summary>
            public IntersectionType GetIntersectionType(byte side1, bool state1, byte side2, bool state2)
            {
                if (state1 == state2)
                {
                    if (side1 == side2)
                        throw new Exception(StringTable.GetString(6672));
                    return IntersectionType.LeftAndRightIntersection;
                }

                if (side1 == side2)
                    return side2 == 1 ? IntersectionType.RightIntersection : IntersectionType.LeftIntersection;
                return side2 == 1 ? IntersectionType.LocalMinimum : IntersectionType.LocalMaximum;
            }

            /// <summary>
            /// Negates the flag, so an edge contributes exactly when Intersection would drop it.
            /// </summary>
            public bool IsEdgeContributingFillModeNonZero(bool value)
            {
                return !value;
            }

            public bool IsEdgeContributingFillModeEvenOdd(bool value)
            {
                return !value;
            }

            /// <summary>
            /// Crossing is blocked when side1 is 1 or side2 is 2; sides 2 and 1 return false, so
            /// only that pairing may cross.
            /// </summary>
            public bool LetOverlappingEdgesNotCross(byte side1, byte side2)
            {
                return side1 == (byte)1 || side2 == (byte)2;
            }

            public bool AreSidesMatching(byte side1, byte side2)
            {
                return side1 == side2;
            }

            public bool IsLeftAndRightIntersection(byte side1, byte side2)
            {
                return side1 == side2;
            }

            public byte GetOutputPolygonSide(byte s, bool inverse)
            {
                return s;
            }
        }

        #endregion

        #region Difference

        internal class DifferenceOperation : IGarlaviaClipOperation
        {
            /// <summary>
            /// The only one of the four operations that reports the subject region as reversed.
            /// </summary>
            public bool SubjectRegionReversed => true;

            /// <summary>
            /// Throws on equal states with equal sides like Union, but otherwise classifies exactly
            /// as Intersection does, so side2 of 1 with differing sides yields LocalMaximum.
            /// </summary>
            public IntersectionType GetIntersectionType(byte side1, bool state1, byte side2, bool state2)
            {
                if (state1 == state2)
                {
                    if (side1 == side2)
                        throw new Exception(StringTable.GetString(7114));
                    return IntersectionType.LeftAndRightIntersection;
                }

                if (side1 == side2)
                    return side2 == 1 ? IntersectionType.LeftIntersection : IntersectionType.RightIntersection;
                return side2 == 1 ? IntersectionType.LocalMaximum : IntersectionType.LocalMinimum;
            }

            public bool IsEdgeContributingFillModeNonZero(bool value)
            {
                return value;
            }

            public bool IsEdgeContributingFillModeEvenOdd(bool value)
            {
                return value;
            }

            public bool LetOverlappingEdgesNotCross(byte side1, byte side2)
            {
                return true;
            }

            public bool AreSidesIdentical(byte side1, byte side2)
            {
                return side1 == side2;
            }

            public bool IsLeftAndRightIntersection(byte side1, byte side2)
            {
                return side1 == side2;
            }

            public byte GetOutputPolygonSide(byte s, bool inverse)
            {
                return s;
            }
        }

        #endregion

        #region ExclusiveOr

        internal class ExclusiveOrOperation : IGarlaviaClipOperation
        {
            public bool SubjectRegionReversed => false;

            /// <summary>
            /// Every meeting of edges is treated as a left-and-right intersection; sides and states
            /// are ignored.
            /// </summary>
            public IntersectionType GetIntersectionType(byte side1, bool state1, byte side2, bool state2)
            {
                return IntersectionType.LeftAndRightIntersection;
            }

            /// <summary>
            /// Every edge contributes regardless of the flag, under both fill modes.
            /// </summary>
            public bool IsEdgeContributingFillModeNonZero(bool value)
            {
                return true;
            }

            public bool IsEdgeContributingFillModeEvenOdd(bool value)
            {
                return true;
            }

            public bool LetOverlappingEdgesNotCross(byte side1, byte side2)
            {
                return true;
            }

            public bool AreSidesEqual(byte side1, byte side2)
            {
                return side1 == side2;
            }

            /// <summary>
            /// Unlike the other three operations, which test for equal sides, this is true only
            /// when the sides sum to 3, such as 1 and 2 or 2 and 1; sides 1 and 1 give false.
            /// </summary>
            public bool IsLeftAndRightIntersection(byte side1, byte side2)
            {
                return side1 + side2 == 3;
            }

            public byte GetOutputPolygonSide(byte s, bool inverse)
            {
                // With inverse set the side is swapped by subtracting from 3, so 1 becomes 2 and 2
                // becomes 1; without it the side is returned as is.
                return inverse ? (byte)(3 - s) : s;
            }
        }

        #endregion
    }
}
