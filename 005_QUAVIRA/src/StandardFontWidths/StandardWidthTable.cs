/*
 * Builds a 256-entry width table, indexed by single-byte character code, once per process in a
 * static constructor. Every listed code gets width 600 and every other code keeps the default 0.
 * The font resource is loaded in the same constructor before the table is filled.
 */
using BIWGQsRSNKJO91lXGiI;
using GFonodmFR2aCybiKyn;

namespace StandardFontWidths {
    /// <summary>
    /// Width table of a standard font in which every character is 600 units wide.
    /// </summary>
    internal class StandardWidthTable : EncodingBase {
        private static readonly int[] s_widths;
        private static readonly FontResource s_fontResource;

        static StandardWidthTable() {
            s_fontResource = FontResource.Load("StandardFont");
            s_widths = new int[256];
            // Codes are not in numeric order and some repeat, such as 45, 164 and 171. A repeat
            // just writes 600 again, so neither order nor duplicates change the result.
            int[] codes = {
                65, 198, 193, 194, 196, 192, 197, 195, 66, 67, 199, 68, 69, 201, 202, 203,
                200, 208, 128, 70, 71, 72, 73, 205, 206, 207, 204, 74, 75, 76, 77, 78,
                209, 79, 140, 211, 212, 214, 210, 216, 213, 80, 81, 82, 83, 138, 84, 222,
                85, 218, 219, 220, 217, 86, 87, 88, 89, 221, 159, 90, 97, 225, 226, 180,
                228, 230, 224, 38, 229, 171, 175, 172, 174, 173, 94, 126, 42, 64, 227, 98,
                92, 124, 123, 125, 91, 93, 166, 149, 99, 231, 184, 162, 136, 58, 44, 169,
                164, 100, 134, 135, 176, 168, 247, 36, 101, 233, 234, 235, 232, 56, 133, 151,
                150, 61, 240, 33, 161, 102, 53, 131, 52, 164, 103, 223, 96, 62, 171, 187,
                139, 155, 104, 45, 105, 237, 238, 239, 236, 106, 107, 108, 60, 172, 109, 175,
                45, 181, 215, 110, 57, 241, 35, 111, 243, 244, 246, 156, 242, 49, 189, 188,
                185, 170, 186, 248, 245, 112, 182, 40, 41, 37, 46, 183, 137, 43, 177, 113,
                63, 191, 34, 132, 147, 148, 145, 146, 130, 39, 114, 174, 115, 154, 167, 59,
                55, 54, 47, 32, 160, 163, 116, 254, 51, 190, 179, 152, 153, 50, 178, 117,
                250, 251, 252, 249, 95, 118, 119, 120, 121, 253, 255, 165, 122, 48
            };
            // Every listed value lies between 32 and 255, so each index stays within the 256-entry
            // array.
            foreach (int code in codes) {
                s_widths[code] = 600;
            }
        }
    }
}
