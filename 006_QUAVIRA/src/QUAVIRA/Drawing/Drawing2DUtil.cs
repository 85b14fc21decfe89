/*
 * Converts the library's own fill-mode enum into the matching System.Drawing.Drawing2D fill mode
 * for use with System.Drawing.
 */
using System;
using SysDraw = System.Drawing;
using SysDraw2D = System.Drawing.Drawing2D;

using QUAVIRA.Math;
using QUAVIRA.Math.Geometry;

namespace QUAVIRA.Drawing {
    public static class Drawing2DUtil {
        public static SysDraw2D.FillMode GetSysDrawFillMode(FillMode fillMode) {
            SysDraw2D.FillMode sdfillMode;

            switch (fillMode) {

                case QUAVIRA.Math.Geometry.FillMode.Alternate:
                sdfillMode = SysDraw2D.FillMode.Alternate;
                break;

                case QUAVIRA.Math.Geometry.FillMode.Winding:
                sdfillMode = System.Drawing.Drawing2D.FillMode.Winding;
                break;

                default:
                // Any other value, such as an integer cast to the enum, throws an exception whose
                // message puts the value's name between two strings from the string table.
                throw new Exception(StringTable.GetString(28478) + fillMode.ToString() + StringTable.GetString(27861));
            }

            return sdfillMode;
        }
    }
}
