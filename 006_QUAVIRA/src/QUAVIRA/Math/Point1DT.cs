/*
 * Pairs a position with a tag that can also be interpolated. Sequential layout keeps the two
 * fields in declaration order in memory.
 */
using System;
using System.Runtime.InteropServices;

namespace QUAVIRA.Math
{
    /// <summary>
    /// A position and a tag association.
    /// </summary>
    [StructLayout( LayoutKind.Sequential )]
    public struct Point1DT< T > : IInterpolatable< Point1DT< T > >
        where T : IInterpolatable< T >
    {
        public Point1DT( DoubleValue position, T tag )
        {
            Position = position;
            Tag = tag;
        }

        /// <summary>
        /// Interpolates the position and the tag separately with the same parameter and builds a
        /// new point from the results.
        /// </summary>
        public Point1DT< T > Interpolate( Point1DT< T > other, double parameter )
        {
            return new Point1DT< T >( Position.Interpolate( other.Position, parameter ),
                Tag.Interpolate( other.Tag, parameter ) );
        }

        public override string ToString()
        {
            return string.Format( "{0} {1}", Position, Tag );
        }

        public DoubleValue Position;
        public T Tag;
    }
}
