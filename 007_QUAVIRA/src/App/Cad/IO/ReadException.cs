/*
 * Carries a numeric code, detail text, a long offset and a cause exception for a read failure, and
 * all four can be changed after construction.
 */
using System;

namespace QUAVIRA.Cad.IO
{
    internal class ReadException : Exception
    {
        private int code;
        private string detail;
        private long offset;
        private Exception cause;

        /// <summary>
        /// Uses the base parameterless constructor, so Message is the default text and
        /// InnerException stays null; the cause can only be read through Cause.
        /// </summary>
        public ReadException(int code, string detail, long offset, Exception cause)
        {
            this.code = code;
            this.detail = detail;
            this.offset = offset;
            this.cause = cause;
        }

        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Detail
        {
            get { return detail; }
            set { detail = value; }
        }

        public long Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public Exception Cause
        {
            get { return cause; }
            set { cause = value; }
        }
    }
}
