using System.IO;
using System.Text;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO
{
    internal class ShxFixedCodeReader : ShxFontReaderBase
    {
        internal ShxFixedCodeReader(BinaryReader reader, Encoding encoding, ShxFile shxFile)
            : base(reader, encoding, null, shxFile)
        { }

        /// <summary>
        /// The container of the following shapes is a block spanning font, so no need to guess the shape indices.
        /// </summary>
        protected override void ResolveSpecialCodes(ShxRecord[] shapes, out int degreesShapeIndex,
            out int plusOrMinusShapeIndex, out int diameterShapeIndex)
        {
            degreesShapeIndex = 256;
            plusOrMinusShapeIndex = 257;
            diameterShapeIndex = 258;
        }
    }
}
