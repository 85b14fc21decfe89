/*
 * Builders for field, field list and group objects that collect handles during reading and, once
 * all objects exist, add the referenced objects to lists on the model object. Each
 * ResolveReferences runs the base resolution first, then looks up its handles in the order they
 * were read and drops any that find nothing.
 */
using System;
using System.Collections.Generic;

using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;

namespace QUAVIRA.Cad.IO.Builders
{
    /// <summary>
    /// Object builder for DxfField.
    /// </summary>
    internal class FieldBuilder : ObjectBuilder
    {
        /// <summary>
        /// Child handles must resolve to DxfField, while field object handles may lead to any
        /// handled object.
        /// </summary>
        private readonly List<ulong> childFieldHandles = new List<ulong>();
        private readonly List<ulong> pendingFieldObjectUlongs = new List<ulong>();
        public FieldBuilder(DxfField dxfField)
            : base(dxfField)
        {
        }
        public void AddChildFieldHandle(ulong handle)
        {
            childFieldHandles.Add(handle);
        }
        public void AddFieldObjectHandle(ulong handle)
        {
            pendingFieldObjectUlongs.Add(handle);
        }
        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);

            // If the wrapped object is not a DxfField, the soft cast yields null and neither list
            // is added to.
            DxfField dxfField = AsObject as DxfField;
            if (dxfField != null)
            {
                foreach (ulong handle in childFieldHandles)
                {
                    DxfField childField = builder.GetHandledObject<DxfField>(handle);
                    if (childField != null)
                        dxfField.ChildFields.Add(childField);
                }

                foreach (ulong handle in pendingFieldObjectUlongs)
                {
                    DxfHandledObject fieldObject = builder.FindObjectByHandle(handle);
                    if (fieldObject != null)
                        dxfField.FieldObjects.Add(fieldObject);
                }
            }
        }
    }

    /// <summary>
    /// Object builder for DxfFieldList.
    /// </summary>
    internal class FieldListBuilder : ObjectBuilder
    {
        public List<ulong> FieldHandles
        {
            get
            {
                return fieldHandles;
            }
        }
        private List<ulong> fieldHandles = new List<ulong>();

        public FieldListBuilder(DxfFieldList dxfFieldList)
            : base(dxfFieldList)
        {
        }

        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);

            DxfFieldList dxfFieldList = (DxfFieldList)HandledObject;

            // Fields are added in handle order; handles whose typed lookup yields null are
            // skipped.
            foreach (ulong handle in fieldHandles)
            {
                DxfField dxfField = builder.GetHandledObject<DxfField>(handle);
                if (dxfField != null)
                    dxfFieldList.Fields.Add(dxfField);
            }
        }
    }

    /// <summary>
    /// Object builder for DxfGroup.
    /// </summary>
    internal class GroupBuilder : ObjectBuilder
    {
        public GroupBuilder(DxfGroup dxfGroup)
            : base(dxfGroup)
        {
        }
        public List<ulong> MemberHandles
        {
            get
            {
                return memberHandles;
            }
        }
        private readonly List<ulong> memberHandles = new List<ulong>();

        public override void ResolveReferences(DxfReaderBase builder)
        {
            base.ResolveReferences(builder);

            DxfGroup dxfGroup = (DxfGroup)HandledObject;

            // Members keep handle order and may be any handled object, not only entities. Handles
            // that find nothing are skipped without a message.
            foreach (ulong handle in memberHandles)
            {
                DxfHandledObject member = builder.FindObjectByHandle(handle);
                if (member != null)
                {
                    // Drop members that have been built as unknown entities when the
                    // configuration doesn't keep unknown entities.
                    if (builder.ReadConfig.ReadUnknownEntityHandling !=
                            ReadUnknownEntityHandling.Ignore || !(member is DxfUnknownEntity))
                        dxfGroup.Members.Add(member);
                }
            }
        }
    }
}
