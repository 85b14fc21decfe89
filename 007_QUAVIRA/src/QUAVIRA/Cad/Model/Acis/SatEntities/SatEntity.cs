using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Acis;
using QUAVIRA.Cad.Model.Acis.SatEntities.Attributes;

namespace QUAVIRA.Cad.Model.Acis.SatEntities
{
    /// <summary>Represents the base class of all SAT entities.</summary>
    public class SatEntity : ISatEntity, ITagged
    {
        /// <summary>
        /// Returns the SAT tag of this kind of entity, e.g. &quot;transform&quot;.
        /// </summary>
        /// <param name="version">
        /// The SAT version.
        /// </param>
        /// <returns>THe SAT tag of this kind of entity.</returns>
        public virtual string GetTag(int version)
        {
            return "";
        }

        void ISatEntity.ReadFrom(SatReaderBase reader)
        {
            ReadFrom(reader);
        }

        void ISatEntity.WriteTo(SatWriterBase writer)
        {
            WriteTo(writer);
        }

        /// <summary>
        /// Subclass overrides call base.ReadFields first, so the base fields always come first in
        /// the record. This order must stay the same as in WriteFields.
        /// </summary>
        internal virtual void ReadFrom(SatReaderBase reader)
        {
            ReadFields(reader);
            reader.ReadTerminator(false);
        }

        internal virtual void WriteTo(SatWriterBase writer)
        {
            WriteFields(writer);
            writer.WriteEndMarker();
        }

        internal virtual void ReadFields(SatReaderBase reader)
        {
            // A negative index means the entity has no attribute.
            int index = reader.ReadPointer();
            if (index < 0)
            {
                _attribute = null;
            }
            else
            {
                _attribute = reader[index] as SatAttribute;
                // When the indexed entity is not yet available as a SatAttribute,
                // DeferWriteAttribute is registered for that index so the field can be filled in
                // later.
                if (_attribute == null)
                {
                    reader.RegisterEntity(index, DeferWriteAttribute);
                }
            }

            // Entities saved before Gate66 have no such value on disk, so -1 is used instead.
            // WriteFields skips it for those versions to keep the layout the same both ways.
            if (reader.Version >= AcisFormat.AcisVersion7_0_Gate66) _someValue = reader.ReadInt();
            else _someValue = -1;
        }

        internal virtual void WriteFields(SatWriterBase writer)
        {
            writer.WritePointer(_attribute);

            if (writer.Version >= AcisFormat.AcisVersion7_0_Gate66)
            {
                writer.WriteInt(_someValue);
            }
        }

        private SatAttribute _attribute;
        private int _someValue;

        /// <summary>
        /// Verify whether the attribute chain of this entity is valid.
        /// </summary>
        public bool IsAttributeChainValid()
        {
            // An entity without attributes counts as valid.
            if (Attribute == null)
                return true;
            if (Attribute.NextAttribute != null)
            {
                // Walk the chain. Each attribute must be owned by this entity, and each
                // successor's PrevAttribute must point back to the one before it.
                SatAttribute prevAttribute = Attribute;
                do
                {
                    if (prevAttribute.OwnerEntity != this)
                        return false;
                    SatAttribute attr = prevAttribute;
                    prevAttribute = prevAttribute.NextAttribute;
                    if (prevAttribute != null && prevAttribute.PrevAttribute != attr)
                        return false;
                }
                while (prevAttribute != null);
            }
            // The head of the chain must not have a predecessor.
            if (Attribute.PrevAttribute != null)
                return false;
            return true;
        }

        /// <summary>
        /// -1 until an index is assigned.
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// Gets or sets the index of this entity in the <see cref="SatFile" />.
        /// </summary>
        public virtual int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="SatAttribute" /> of this entity.
        /// </summary>
        public virtual SatAttribute Attribute
        {
            get { return _attribute; }
            set { _attribute = value; }
        }

        /// <summary>
        /// Gets the &quot;some value&quot; associated to this entity for save versions &gt;= 7.0.
        /// </summary>
        /// <remarks>It is not know what this value represents for older save versions, so the value is -1 for
        /// save versions &lt; 7.0.</remarks>
        public virtual int SomeValue
        {
            get { return _someValue; }
        }

        /// <summary>
        /// Gets the next <see cref="SatEntity" />.
        /// </summary>
        /// <remarks>This property should only be called when the file is valid (after a successful call
        /// to <see cref="SatFile.Save(System.IO.Stream)" /> or <see cref="SatFile.Load(System.IO.Stream)" />.</remarks>
        public virtual SatEntity Next
        {
            // The base entity is not part of a chain, so list walks stop after it.
            get { return null; }
        }

        /// <summary>
        /// Registers <c>this</c> entity to the <paramref name="satFile">SAT file</paramref>.
        /// </summary>
        /// <param name="satFile">The <see cref="SatFile">SAT file</see>.</param>
        public virtual void RegisterToFile(SatFile satFile)
        {
        }

        /// <summary>Collects indexed wireframes into <paramref name="wires"></paramref>.</summary>
        /// <remarks>For each indexed wireframe added to <paramref name="wires" />, call
        /// <see cref="IndexedWireframeCollection.AddWire(int, int)" />. Also call
        /// <see cref="IndexedWireframeCollection.AddPoint2(SatEntity, double, double)" /> and
        /// <see cref="IndexedWireframeCollection.AddBulge2(SatEntity, double, double)" /> to add
        /// the points and bulges for 2d geometry within this SAT entity.</remarks>
        /// <param name="wires">The <see cref="IndexedWireframeCollection">wireframe collection</see>.</param>
        public virtual void CollectWireframes(IndexedWireframeCollection wires)
        {
        }

        /// <summary>
        /// Marks this entity as visited.
        /// </summary>
        internal void MarkVisited()
        {
            _isVisited = true;
        }

        /// <summary>
        /// Gets whether this entity has been marked as visited.
        /// </summary>
        internal bool IsVisited
        {
            get { return _isVisited; }
        }

        /// <summary>
        /// The delegate definition for <see cref="GetEntityList{T}(T, FilterEntity)"/>.
        /// </summary>
        /// <param name="entity">
        /// The <see cref="SatEntity"/> to be filtered.
        /// </param>
        /// <returns>Whether the provided entity passes the filter.</returns>
        public delegate bool FilterEntity(SatEntity entity);

        private bool _isVisited;

        /// <summary>
        /// Collects entities from startEntity by following Next. It stops at null for an open
        /// chain, or on coming back to startEntity for a ring. A null start gives an empty list.
        /// Every Next must be a T, or the cast throws.
        /// </summary>
        public static IList<T> GetEntityList<T>(T startEntity) where T : SatEntity
        {
            List<T> entityList = new List<T>();
            T curEntity = startEntity;

            while (curEntity != null)
            {
                entityList.Add(curEntity);
                curEntity = (T)curEntity.Next;
                if (curEntity == startEntity)
                    break;
            }
            return entityList;
        }

        /// <summary>
        /// Same walk as the unfiltered overload. Only entities for which filter returns true are
        /// added, but the walk itself still goes through every entity.
        /// </summary>
        public static IList<T> GetEntityList<T>(T startEntity, FilterEntity filter) where T : SatEntity
        {
            List<T> entityList = new List<T>();
            T curEntity = startEntity;

            while (curEntity != null)
            {
                if (filter(curEntity))
                    entityList.Add(curEntity);
                curEntity = (T)curEntity.Next;
                if (curEntity == startEntity)
                    break;
            }
            return entityList;
        }

        /// <summary>
        /// Same stop rules as GetEntityList: null, or back at startEntity.
        /// </summary>
        public static void CollectWiresForList(SatEntity startEntity, IndexedWireframeCollection wires)
        {
            SatEntity entity = startEntity;
            while (entity != null)
            {
                entity.CollectWireframes(wires);
                entity = entity.Next;
                if (entity == startEntity)
                    break;
            }
        }

        private void DeferWriteAttribute(SatEntity satEntity)
        {
            _attribute = satEntity as SatAttribute;
        }
    }
}
