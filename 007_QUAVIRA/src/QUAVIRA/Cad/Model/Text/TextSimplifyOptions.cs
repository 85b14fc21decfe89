using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Text {
    /// <summary>
    /// Options for converting text into a single plain text line. Used by the <see cref=
    /// "DxfText.ToPlainText"/> method and related.
    /// </summary>
    public class TextSimplifyOptions {
        /// <summary>
        /// Default <see cref="TextSimplifyOptions"/> that results in the complete text,
        /// with newlines replaced by the default <see cref="NewLine"/> string.
        /// </summary>
        public static TextSimplifyOptions Default = new TextSimplifyOptions();

        /// <summary>
        /// <see cref="TextSimplifyOptions"/> that cause newline characters to be removed
        /// from the output.
        /// </summary>
        public static TextSimplifyOptions NoNewLines = new TextSimplifyOptions {
            OutputNewLines = false
        };

        /// <summary>
        /// Gets or sets a value indicating whether newlines, or line feeds, are included in
        /// the output as newline characters. Default value is true.
        /// </summary>
        /// <value>Whether to output newline characters.</value>
        public bool OutputNewLines {
            get { return outputNewLines; }
            set { outputNewLines = value; }
        }

        /// <summary>
        /// Gets or sets the string to output when the paragraph break code (\pstyle; =\P),
        /// or a line break code (\A1;), is encountered.
        /// </summary>
        /// <value>The new line.</value>
        public string NewLine {
            get { return newLine; }
            set { newLine = value; }
        }

        private bool outputNewLines = true;
        /// <summary>
        /// The default separator comes from a string lookup.
        /// </summary>
        private string newLine = global::StringLookup.GetString(14901);
    }
}
