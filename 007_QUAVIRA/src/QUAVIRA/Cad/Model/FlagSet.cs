/*
 * Holds named ulong constants for flag or code values, where each name ends in the number it
 * holds, ranging from 1 through 39. Because they are const, each value is copied into the code
 * that uses it at build time, so changing one means rebuilding that code.
 */
namespace QUAVIRA.Cad.Model
{
    /// <summary>
    /// Numeric flag code constants.
    /// </summary>
    internal sealed class FlagSet
    {
        /// <summary>
        /// The values 4, 11 and 19 have no constant here, so a caller cannot assume every number
        /// from 1 to 39 has a CodeN member.
        /// </summary>
        internal const ulong Code1 = 1;
        internal const ulong Code2 = 2;
        internal const ulong Code3 = 3;
        internal const ulong Code5 = 5;
        internal const ulong Code6 = 6;
        internal const ulong Code7 = 7;
        internal const ulong Code8 = 8;
        internal const ulong Code9 = 9;
        internal const ulong Code10 = 10;
        internal const ulong Code12 = 12;
        internal const ulong Code13 = 13;
        internal const ulong Code14 = 14;
        internal const ulong Code15 = 15;
        internal const ulong Code16 = 16;
        internal const ulong Code17 = 17;
        internal const ulong Code18 = 18;
        internal const ulong Code20 = 20;
        internal const ulong Code21 = 21;
        internal const ulong Code22 = 22;
        internal const ulong Code23 = 23;
        internal const ulong Code24 = 24;
        internal const ulong Code25 = 25;
        internal const ulong Code26 = 26;
        internal const ulong Code27 = 27;
        internal const ulong Code28 = 28;
        internal const ulong Code29 = 29;
        internal const ulong Code30 = 30;
        internal const ulong Code31 = 31;
        internal const ulong Code32 = 32;
        internal const ulong Code33 = 33;
        internal const ulong Code34 = 34;
        internal const ulong Code35 = 35;
        internal const ulong Code36 = 36;
        internal const ulong Code37 = 37;
        internal const ulong Code38 = 38;
        internal const ulong Code39 = 39;
        /// <summary>
        /// The constructor does nothing, since every member is const and is reached through the
        /// type name without an instance.
        /// </summary>
        public FlagSet()
        {
        }
    }
}
