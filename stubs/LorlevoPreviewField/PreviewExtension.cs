// Stand-in for the LorlevoPreviewField host (not served): the base of its preview extensions,
// with the members SoltaZo overrides and uses, and its log, which writes each line to standard
// error.
using System;
using Microsoft.SharePoint;

namespace LorlevoPreviewField
{
    public abstract class PreviewExtension
    {
        /// <summary>
        /// The log level the host passes with each line the extension logs.
        /// </summary>
        public int iLogLevel;

        /// <summary>
        /// The file extensions the extension makes previews of.
        /// </summary>
        public abstract string[] SupportedFormats();

        /// <summary>
        /// The name of the licence the extension is sold under.
        /// </summary>
        protected abstract string GetLicenseName();

        /// <summary>
        /// Makes a thumbnail of the item in the temporary folder and returns its path, or "" when
        /// there is none; bRetryNextRun asks the host to try again at its next run.
        /// </summary>
        public abstract string CreateThumbnail(SPListItem itm, int sitePagesCount, string tempDirectory, ref bool bRetryNextRun);
    }

    public static class globfunc
    {
        public static void WriteToLog(int logLevel, string message, bool isError)
        {
            Console.Error.WriteLine((isError ? "error: " : "") + message);
        }
    }
}
