using System;
using System.IO;
using Microsoft.SharePoint;

namespace SoltaZoExample
{
    /// <summary>
    /// Does the host's part: wraps the file named on the command line as a list item and asks the
    /// extension for its thumbnail in a new temporary folder, printing the path it returns.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SoltaZoExample drawing.dwg|drawing.dxf");
                return 2;
            }
            string tempDirectory = Path.Combine(Path.GetTempPath(), "soltazo" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempDirectory);
            SPListItem item = new SPListItem(Path.GetFileName(args[0]), new SPFile(args[0]));
            bool retry = false;
            string thumbnail = new SoltaZo.LorlevoPreviewExtension().CreateThumbnail(item, 0, tempDirectory, ref retry);
            Console.WriteLine("thumbnail: \"" + thumbnail + "\"" + (retry ? " (retry at the next run)" : ""));
            return thumbnail.Length > 0 ? 0 : 1;
        }
    }
}
