// Stand-in for Microsoft.SharePoint's SPListItem and SPFile (not served): a list item is a name
// and a file, and the file's bytes are those of a file on disk.
namespace Microsoft.SharePoint
{
    public class SPListItem
    {
        public SPListItem(string name, SPFile file)
        {
            Name = name;
            File = file;
        }

        public string Name { get; }

        public SPFile File { get; }
    }

    public class SPFile
    {
        private readonly string path;

        public SPFile(string path)
        {
            this.path = path;
        }

        public byte[] OpenBinary()
        {
            return System.IO.File.ReadAllBytes(path);
        }
    }
}
