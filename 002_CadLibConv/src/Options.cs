/*
 * Holds the command-line settings, which the CommandLine parser fills through the Option
 * attributes. Input path, output path and format are required. Width, height and quality are
 * optional, and their getters supply defaults of 8000, 8000 and 80 whenever the backing field is
 * still zero.
 */
using CommandLine;

namespace CadLibConv
{
    internal class Options
    {
        [Option('i', "input", Required = true)]
        public string Src
        {
            get;
            set;
        }

        [Option('o', "output", Required = true)]
        public string Dest
        {
            get;
            set;
        }

        [Option('f', "format", Required = true)]
        public ConvertFormat format
        {
            get;
            set;
        }

        [Option('w', "width", Required = false)]
        public int Width
        {
            get
            {
                // Zero means "not given", so an explicit 0 also becomes 8000, while a negative
                // value is returned unchanged.
                return width != 0 ? width : 8000;
            }
            set
            {
                width = value;
            }
        }

        [Option('h', "height", Required = false)]
        public int Height
        {
            get
            {
                return height != 0 ? height : 8000;
            }
            set
            {
                height = value;
            }
        }

        [Option('q', "quality", Required = false)]
        public int Quality
        {
            get
            {
                return quality != 0 ? quality : 80;
            }
            set
            {
                quality = value;
            }
        }

        /// <summary>
        /// These backing fields start at 0, which is what makes the getters fall back to their
        /// defaults.
        /// </summary>
        private int width;

        private int height;

        private int quality;
    }
}
