/*
 * Builds the tree of named storages and streams in a compound file from its directory sectors. The
 * constructor follows the FAT chain from the header's first directory sector and parses every
 * 128-byte slot into a DirectoryEntry. Entry 0 becomes the root TreeNode. Each entry's child id
 * points into a binary tree of siblings linked by left and right ids, and that tree is flattened
 * into a name-keyed Children dictionary at every level. After construction, GetAllPaths lists leaf
 * paths and FindNode resolves backslash-separated paths against the same nodes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Storage.Windows.Ole {
  internal class DirectoryTree {
    private const int MaxNameLength = 32;

    public enum Type {
      Invalid = 0,
      Storage = 1,
      Stream = 2,
      LockBytes = 3,
      Property = 4,
      Root = 5
    }

    /// <summary>
    /// Marks an empty left, right or child link in a directory entry.
    /// </summary>
    public const uint NoStream = unchecked((uint)-1);
    public const char PathSeparator = '\\';
    public const string PathSeparatorText = "\\";

    private static readonly System.Collections.Generic.IEnumerable<DirectoryEntry> NoSiblings
      = new DirectoryEntry[0];

    public class DirectoryEntry {
      public readonly string Name;
      public readonly int NameLength;
      public readonly Type EntryType;
      internal readonly NodeColor Color;

      internal readonly uint LeftSiblingId;  // sid
      internal readonly uint RightSiblingId; // sid
      internal readonly uint ChildId;        // sid

      public readonly System.Guid ClassId;
      public readonly int StateBits;
      public readonly long CreationTime;
      public readonly long ModifiedTime;
      public readonly uint StartSector; // sector id
      public readonly uint StreamSize;
      public readonly short PropertyType;

      internal TreeNode Node;

      /// <summary>
      /// Reads exactly 128 bytes in order: 64 bytes of name, 2 length, 1 type, 1 color, three
      /// 4-byte links, 16 GUID, 4 state, two 8-byte times, 4 start sector, 4 size, 2 property type,
      /// 2 skipped.
      /// </summary>
      internal DirectoryEntry(OleObjectReader dh) {
        System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder(MaxNameLength);
        bool finished = false;
        // All 32 UTF-16 units are read even after the terminating zero, so the following fields
        // stay at fixed offsets.
        for (int i = 0; i < MaxNameLength; i++) {
          char c = (char)dh.Input.ReadUInt16();
          if (!finished) {
            if (c != '\0')
              nameBuilder.Append(c);
            else
              finished = true;
          }
        }
        Name = nameBuilder.ToString();
        NameLength = dh.Input.ReadUInt16();
        EntryType = (Type)dh.Input.ReadByte();
        Color = (NodeColor)dh.Input.ReadByte();
        LeftSiblingId = dh.Input.ReadUInt32();
        RightSiblingId = dh.Input.ReadUInt32();
        ChildId = dh.Input.ReadUInt32();
        ClassId = OleBinaryReader.ReadGuidValue(dh.Input.BaseStream);
        StateBits = dh.Input.ReadInt32();
        CreationTime = dh.Input.ReadInt64();
        ModifiedTime = dh.Input.ReadInt64();
        StartSector = dh.Input.ReadUInt32();
        StreamSize = dh.Input.ReadUInt32();
        PropertyType = dh.Input.ReadInt16();
        // Consumes the last two bytes so the next entry starts on a 128-byte boundary.
        dh.Input.ReadUInt16();
      }

      public override string ToString() {
        return OleBinaryReader.EscapeControlChars(Name) + StringTable.GetString(15174) + EntryType.ToString() + StringTable.GetString(15177) + StreamSize.ToString() + StringTable.GetString(15180);
      }
    }

    internal enum NodeColor {
      Red = 0,
      Black = 1
    }

    internal TreeNode Root2;

    internal List<DirectoryEntry> entries = new List<DirectoryEntry>();

    /// <summary>
    /// Walks the directory chain, reading every slot of each sector, including unused ones.
    /// </summary>
    internal DirectoryTree(OleObjectReader dh) {
      uint dirSID = dh.Header.FirstDirectorySector;
      int chainLength = 0;
      while (dirSID != SectorReader.EndOfChain) {
        dh.SeekToSector(dirSID);
        // With 512-byte sectors this gives 4 entries per sector, and with 4096-byte sectors it
        // gives 32.
        int entriesPerSector = dh.SectorSize / 128;
        for (int i = 0; i < entriesPerSector; i++) {
          DirectoryEntry entry = new DirectoryEntry(dh);
          entries.Add(entry);
        }
        // The next directory sector is looked up in the FAT at the current sector's index.
        dirSID = dh.FatTable.Sectors[(int)dirSID];
        chainLength++;
        // Visiting more sectors than the FAT has entries can only happen with a looping chain, so
        // reading stops with an exception instead of running forever.
        if (chainLength > dh.FatTable.Sectors.Length)
          throw new System.Exception(StringTable.GetString(15255));
      }
      // Slot 0 is treated as the root, and the tree is built from it recursively.
      Root2 = new TreeNode(entries[0], null);
      AddSidBasedChildren(Root2);
    }

    /// <summary>
    /// Recursion is depth-first, so a node's whole subtree is built before the node is stored in
    /// its parent.
    /// </summary>
    private void AddSidBasedChildren(TreeNode parent) {
      DirectoryEntry parentEntry = parent.Entry;
      var children = SiblingEntries(parentEntry);
      foreach (var child in children) {
        var childDH = new TreeNode(child, parent);
        AddSidBasedChildren(childDH);
        // Names are compared ignoring case, so a later sibling with the same name replaces an
        // earlier one.
        parent.Children[childDH.Entry.Name] = childDH;
      }
    }

    private System.Collections.Generic.IEnumerable<DirectoryEntry> SiblingEntries(DirectoryEntry entry) {
      if (entry.ChildId == NoStream)
        return NoSiblings;

      System.Collections.Generic.LinkedList<DirectoryEntry> siblings
        = new System.Collections.Generic.LinkedList<DirectoryEntry>();
      AddSiblings(entry.ChildId, siblings);
      return siblings;
    }

    /// <summary>
    /// Pre-order walk of the sibling tree: the node itself first, then its left subtree, then its
    /// right subtree. Ids outside the parsed entries are ignored.
    /// </summary>
    private void AddSiblings(uint childSid, System.Collections.Generic.LinkedList<DirectoryEntry> siblings) {
      if (childSid == NoStream)
        return;
      if ((ulong)childSid >= (ulong)entries.Count)
        return;
      var child = entries[(int)childSid];
      siblings.AddLast(child);
      AddSiblings(child.LeftSiblingId, siblings);
      AddSiblings(child.RightSiblingId, siblings);
    }

    public System.Collections.Generic.List<string> GetAllPaths() {
      var result = new System.Collections.Generic.List<string>();
      GenPathsAsText(Root2, "", result);
      return result;
    }

    /// <summary>
    /// Only nodes without children produce a path, so empty storages show up as paths, while
    /// storages with children do not. The root's own name is never included.
    /// </summary>
    private void GenPathsAsText(TreeNode entry, string path, System.Collections.Generic.List<string> paths) {
      if (entry.Children.Count == 0)
        paths.Add(path);
      else
        foreach (var child in entry.Children.Values)
          GenPathsAsText(child, path + StringTable.GetString(15172) + child.Entry.Name, paths);
    }

    /// <summary>
    /// A path must begin with a backslash: "\A\B" splits into "", "A", "B". The empty string yields
    /// only "" and returns the root. Any missing segment returns null.
    /// </summary>
    public TreeNode FindNode(string path) {
      string[] parts = path.Split('\\');
      if (!string.IsNullOrEmpty(parts[0]))
        return null; // No entry that matches.
      TreeNode child = Root2;
      for (int i = 1; i < parts.Length; i++) {
        string part = parts[i];
        if (!child.Children.TryGetValue(part, out TreeNode found))
          return null; // No entry that matches.
        child = found;
      }
      return child;
    }

    public class TreeNode {
      public readonly DirectoryEntry Entry;
      public readonly TreeNode Parent;
      internal readonly System.Collections.Generic.Dictionary<string, TreeNode> Children
        = new System.Collections.Generic.Dictionary<string, TreeNode>(System.StringComparer.InvariantCultureIgnoreCase);
      internal TreeNode(DirectoryEntry entry, TreeNode parent) {
        Entry = entry;
        Parent = parent;
        entry.Node = this;
      }
    }
  }
}
