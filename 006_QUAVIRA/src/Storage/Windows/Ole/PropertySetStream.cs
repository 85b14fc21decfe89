using System;
using System.Collections.Generic;
using System.IO;

namespace Storage.Windows.Ole
{
   /// <summary>
   /// A section of a property set.  Holds the properties of the section by
   /// property id and by name.
   /// </summary>
   internal class PropertySetStream
   {
      /// <summary>
      /// Name to <see cref="PropertyItem"/> map.
      /// </summary>
      private readonly SortedDictionary<string,PropertyItem> propertiesByName;

      /// <summary>
      /// The dictionary property (id 0), or null if no such property is present.
      /// </summary>
      public readonly NamedPropertyReader dictionarySection;

      /// <summary>
      /// The property with id 0x80000000, or null if no such property is present.
      /// </summary>
      public readonly UIntProperty systemSection;

      /// <summary>
      /// The code page property (id 1), or null if no such property is present.
      /// </summary>
      public readonly Int2Property codePageSection;

      /// <summary>
      /// The behavior property (id 0x80000003), or null if no such property
      /// is present.
      /// </summary>
      public readonly UInt4BehaviorProperty behaviorSection;

      /// <summary>
      /// Property id to <see cref="IPropertyInfo"/> map.
      /// </summary>
      private readonly SortedDictionary<uint,IPropertyInfo> propertiesById = new SortedDictionary<uint,IPropertyInfo>();

      /// <summary>
      /// Initializes an instance.
      /// </summary>
      /// <param name="reader">Data to be read.</param>
      internal PropertySetStream(BinaryReader reader)
      {
         // Offsets in the id/offset table are relative to this position, so every later seek adds
         // them to start.
         long start = reader.BaseStream.Position;
         // The section size field is read only to advance past it; it is not checked against the
         // stream.
         reader.ReadInt32();
         int count = reader.ReadInt32();
         long available = reader.BaseStream.Length - reader.BaseStream.Position;
         // Each table entry is 8 bytes (id plus offset), so a count larger than the remaining
         // bytes divided by 8 cannot fit and is rejected before the list is allocated. A negative
         // count is rejected too.
         if (count < 0 || count > available / 8)
            throw new EndOfStreamException();
         List<SectionEntry> entries = new List<SectionEntry>(count);
         SectionEntry dictionaryEntry = null;
         SectionEntry systemEntry = null;
         SectionEntry behaviorEntry = null;
         SectionEntry codePageEntry = null;
         // If an id repeats in the table, the last special entry wins, while duplicate ordinary
         // ids are all kept in the list and the later one overwrites the earlier one in
         // propertiesById.
         for (int index=0; index<count; index++)
         {
            SectionEntry entry = new SectionEntry(reader);
            uint id = entry.propertyId;
            if (id == 0)
               dictionaryEntry = entry;
            else if (id == 1)
               codePageEntry = entry;
            else if (id == 0x80000000)
               systemEntry = entry;
            else if (id == 0x80000003)
               behaviorEntry = entry;
            else
               entries.Add(entry);
         }

         // The code page is read first because it selects the string decoder that the behavior,
         // dictionary and ordinary properties are then read with.
         IHashEncoder encoder = OleBinaryReader.StringDecoder;
         if (codePageEntry != null)
         {
            reader.BaseStream.Position = start + codePageEntry.offset;
            codePageSection = new Int2Property(reader,encoder);
            encoder = new CodePageStringReader(codePageSection.Value3);
         }
         else
            codePageSection = null;

         // Without a behavior property, names are matched ignoring case.
         Behavior behavior = Behavior.CaseInsensitive;
         if (behaviorEntry != null)
         {
            reader.BaseStream.Position = start + behaviorEntry.offset;
            behaviorSection = new UInt4BehaviorProperty(reader,encoder);
            behavior = behaviorSection.Behavior;
         }
         else 
            behaviorSection = null;

         // The name map's comparer depends on the behavior, so it can only be built once the
         // behavior property has been read, and before any names are added.
         propertiesByName = behavior == Behavior.CaseSensitive
            ? new SortedDictionary<string,PropertyItem>()
            : new SortedDictionary<string,PropertyItem>(StringComparer.InvariantCultureIgnoreCase);
         // An empty map stands in when there is no dictionary, so the lookup below never needs a
         // null check.
         Dictionary<uint,string> names = new Dictionary<uint,string>();
         if (dictionaryEntry != null)
         {
            reader.BaseStream.Position = start + dictionaryEntry.offset;
            dictionarySection = new NamedPropertyReader(reader,encoder);
            names = dictionarySection.Names;
         }
         else
            dictionarySection = null;

         if (systemEntry != null)
         {
            reader.BaseStream.Position = start + systemEntry.offset;
            systemSection = new UIntProperty(reader,encoder);
         }
         else
            systemSection = null;

         // Special entries were taken out of this list, so the four special ids never appear in
         // propertiesById.
         foreach (SectionEntry entry in entries)
         {
            string name = null;
            PropertyItem item = null;
            // An id with no dictionary entry leaves name null; such a property can only be found
            // by id.
            names.TryGetValue(entry.propertyId, out name);
            reader.BaseStream.Position = start + entry.offset;
            item = new PropertyItem(entry.propertyId,name,reader,encoder);
            propertiesById[item.PropertyId] = item;
            if (name == null)
               continue;
            propertiesByName[name] = item;
         }
      }

      /// <summary>
      /// Returns the property associated with the specified property id.
      /// </summary>
      /// <param name="id">Property id to get the property of.</param>
      /// <returns>The property, or null if not found.</returns>
      public IPropertyInfo GetSection(uint id)
      {
         // The special ids are answered from their own fields and never from propertiesById.
         if (id == 0)
            return dictionarySection;
         else if (id == 1)
            return codePageSection;
         else if (id == 0x80000000)
            return systemSection;
         else if (id == 0x80000003)
            return behaviorSection;
         IPropertyInfo property;
         return propertiesById.TryGetValue(id,out property) ? property : null;
      }

      /// <summary>
      /// Returns the property associated with the specified name.
      /// </summary>
      /// <param name="name">Name to get the property of.</param>
      /// <returns>The property, or null if not found.</returns>
      public IPropertyInfo GetPropertyByName(string name)
      {
         return propertiesByName.TryGetValue(name,out PropertyItem property) ? property : null;
      }

      /// <summary>
      /// Gets the property ids of this section.
      /// </summary>
      /// <param name="normalized"><c>true</c> if the ids of the special
      /// properties are included, <c>false</c> if only the ids of the
      /// ordinary properties are returned.</param>
      /// <returns>The property ids.</returns>
      public System.Collections.Generic.ICollection<uint> GetPropertyIds(bool normalized)
      {
         // Despite the parameter name, false returns the live key collection of ordinary ids only.
         if (!normalized)
            return propertiesById.Keys;
         // The result has the order 0, 1, the ordinary ids in ascending order, then 0x80000000 and
         // 0x80000003, each special id only if present. Capacity allows for all four.
         List<uint> ids = new List<uint>(propertiesById.Count+4);
         if (dictionarySection != null)
            ids.Add(0);
         if (codePageSection != null)
            ids.Add(1);
         ids.AddRange(propertiesById.Keys);
         if (systemSection != null)
            ids.Add(0x80000000);
         if (behaviorSection != null)
            ids.Add(0x80000003);
         return ids;
      }

      /// <summary>
      /// Gets the names of the named properties of this section.
      /// </summary>
      /// <returns>The names.</returns>
      public System.Collections.Generic.ICollection<string> GetPropertyNames()
      {
         // The names are ordered by the comparer chosen from the behavior property.
         return propertiesByName.Keys;
      }

      /// <summary>
      /// An entry of the property id and offset table of a section.
      /// </summary>
      private class SectionEntry
      {
         /// <summary>
         /// The property id of the entry.
         /// </summary>
         internal readonly uint propertyId;

         /// <summary>
         /// The byte offset of the data relative to the start of the section.
         /// </summary>
         internal readonly int offset;

         /// <summary>
         /// Initializes an instance.
         /// </summary>
         /// <param name="reader">Data to be read.</param>
         internal SectionEntry(BinaryReader reader)
         {
            // The id is read before the offset; each entry is exactly 8 bytes, matching the bound
            // checked by the caller.
            propertyId = reader.ReadUInt32();
            offset = reader.ReadInt32();
         }
      }
   }
}
