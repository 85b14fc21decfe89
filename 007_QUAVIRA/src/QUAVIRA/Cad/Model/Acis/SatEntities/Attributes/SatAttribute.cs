namespace QUAVIRA.Cad.Model.Acis.SatEntities.Attributes
{
    /// <summary>
    /// An attribute structure; an attribute can be attached to any
    /// ACIS object.
    /// </summary>
    public class SatAttribute : SatEntity
    {
        private SatAttribute nextAttribute;
        private SatAttribute prevAttribute;
        private SatEntity ownerEntity;

        public const string TagName = "attrib";

        /// <summary>
        /// Gets or sets the entity that owns this attribute.
        /// </summary>
        public SatEntity OwnerEntity { get { return ownerEntity; } set { ownerEntity = value; } }

        /// <summary>
        /// Gets or sets the next attribute in the list.
        /// </summary>
        public SatAttribute NextAttribute { get { return nextAttribute; } set { nextAttribute = value; } }

        /// <summary>
        /// Gets or sets the previous attribute in the list.
        /// </summary>
        public SatAttribute PrevAttribute { get { return prevAttribute; } set { prevAttribute = value; } }

        /// <summary>
        /// Gets a tag suitable for file I/O.
        /// </summary>
        /// <param name="version">The ACIS version used for the tag composition.</param>
        /// <returns>The attribute's tag.</returns>
        public override string GetTag(int version)
        {
            return TagName;
        }

        /// <summary>
        /// Links are read as indices and resolved through callbacks once the referenced entity
        /// exists, since it may appear later in the file. The order next, prev, owner must match
        /// WriteFields. A referenced entity that is not an attribute sets next or prev to null
        /// through the as cast.
        /// </summary>
        internal override void ReadFields(SatReaderBase reader)
        {
            base.ReadFields(reader);
            int nextIndex = reader.ReadPointer();
            reader.RegisterEntity(nextIndex, (SatEntity entity) => nextAttribute = entity as SatAttribute);
            int prevIndex = reader.ReadPointer();
            reader.RegisterEntity(prevIndex, (SatEntity entity) => prevAttribute = entity as SatAttribute);
            int ownerIndex = reader.ReadPointer();
            reader.RegisterEntity(ownerIndex, (SatEntity entity) => ownerEntity = entity);
        }

        internal override void WriteFields(SatWriterBase writer)
        {
            base.WriteFields(writer);
            writer.WritePointer(nextAttribute);
            writer.WritePointer(prevAttribute);
            writer.WritePointer(ownerEntity);
        }

        /// <summary>
        /// Reads the fields, then calls ReadEndOfAttributes until it returns true; the call runs at
        /// least once.
        /// </summary>
        internal override void ReadFrom(SatReaderBase reader)
        {
            this.ReadFields(reader);
            for (bool done = false; !done; done = reader.ReadTerminator(true))
            { }
        }
    }
}
