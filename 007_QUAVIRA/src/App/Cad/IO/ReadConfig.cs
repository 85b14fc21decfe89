namespace QUAVIRA.Cad.IO
{
    /// <summary>
    /// Read behavior.
    /// </summary>
    public class ReadConfig
    {
        /// <summary>
        /// Close input stream after reading.
        /// </summary>
        public bool CloseStreamAfterReading { get; set; } = true;

        /// <summary>
        /// Defaults to the enum's zero value when not set.
        /// </summary>
        private ReadUnknownEntityHandling readUnknownEntityHandling;

        /// <summary>
        /// How to treat unknown entities in DXF.
        /// </summary>
        public ReadUnknownEntityHandling ReadUnknownEntityHandling
        {
            get
            {
                return readUnknownEntityHandling;
            }
            set
            {
                readUnknownEntityHandling = value;
            }
        }

        /// <summary>
        /// Defaults to the enum's zero value when not set.
        /// </summary>
        private ReadUnknownObjectHandling readUnknownObjectHandling;

        /// <summary>
        /// How to treat unknown objects in DXF.
        /// </summary>
        public ReadUnknownObjectHandling ReadUnknownObjectHandling
        {
            get
            {
                return readUnknownObjectHandling;
            }
            set
            {
                readUnknownObjectHandling = value;
            }
        }

        /// <summary>
        /// DefaultCodePage.
        /// </summary>
        public int DefaultCodePage
        {
            get { return defaultCodePage; }
            set { defaultCodePage = value; }
        }

        /// <summary>
        /// Captures the platform default encoding's code page once per instance, so later changes
        /// to the default do not affect an existing config.
        /// </summary>
        private int defaultCodePage = QUAVIRA.Text.Encodings.GetCodePage(QUAVIRA.Text.Encodings.Default);
    }
}
