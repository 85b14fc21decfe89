/*
 * Provides a single static logging hook that the program calls to mark each stage of a run.
 */
using Spire.Pdf;
using Spire.Pdf.Actions;
using Spire.Pdf.Annotations;
using Spire.Pdf.General;
using Spire.Pdf.Graphics;
using Spire.Pdf.Texts;
using System.Security.Cryptography;
namespace AL2PDF
{
    public class Helper
    {
        public static void MyLog(string as_what)
        {
        }
    }
}
