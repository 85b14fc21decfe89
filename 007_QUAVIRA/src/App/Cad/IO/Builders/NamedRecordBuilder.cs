/*
 * Reads a list of record handles for a named table and, once all objects are loaded, resolves each
 * one and adds it to the target keyed collection. Objects of the expected record type are added
 * under their name, after a rename if that name is already taken. Objects of another type are not
 * added, and handles that find no object are skipped silently. Renames and type mismatches are
 * reported through the context's message list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;

namespace QUAVIRA.Cad.IO.Builders
{
   /// <summary>
   /// Resolves the handles of named records of type TRecord and adds the records to a keyed collection,
   /// renaming records whose name is already taken.
   /// </summary>
   /// <typeparam name="TRecord">Type of the named records.</typeparam>
   internal class NamedRecordBuilder<TRecord> : HandledObjectBuilder where TRecord : DxfTableRecord
   {
      public NamedRecordBuilder(DxfHandledObject instance, KeyedDxfHandledObjectCollection<string, TRecord> collection)
         : base(instance)
      {
         this.collection = collection;
      }

      private KeyedDxfHandledObjectCollection<string, TRecord> collection;

      private List<ulong> handles = new List<ulong>();

      public List<ulong> Handles
      {
         get { return this.handles; }
      }

      public override void ResolveReferences(DxfReaderBase context)
      {
         base.ResolveReferences(context);
         // arrayIndex is the position in Handles and counts skipped handles too, so a message's
         // index points back to the handle as read.
         int arrayIndex = 0;
         foreach (ulong handle in this.handles)
         {
            this.ResolveRecord(context, handle, arrayIndex);
            arrayIndex++;
         }
      }

      private void ResolveRecord(DxfReaderBase context, ulong handle, int arrayIndex)
      {
         DxfHandledObject dxfObject = context.FindObjectByHandle(handle);
         TRecord record = dxfObject as TRecord;
         if (record != null)
         {
            // Renaming loops because a generated name can itself be taken, and each try draws a
            // fresh number from context.NextIdentifier. The warning records the record type, the
            // name as read and the name given.
            if (this.collection.Contains(record.Name))
            {
               String originalName = record.Name;
               do
               {
                  record.Name = String.Format(StringLookup.GetString(89647), context.NextIdentifier());
               } while (this.collection.Contains(record.Name));
               this.collection.Add(record);
               DxfMessage message = new DxfMessage(DxfStatus.AuditRepairedDuplicateName, Severity.Warning);
               message.Parameters.Add(StringLookup.GetString(89621), record.GetType().FullName);
               message.Parameters.Add(StringLookup.GetString(89631), originalName);
               message.Parameters.Add(StringLookup.GetString(89602), record.Name);
               context.Messages.Add(message);
            }
            else
            {
               collection.Add(record);
            }
         }
         else
         {
            // A null lookup means no object had that handle, so it is dropped without a message.
            if (dxfObject != null)
            {
               // 'Wrong type'-message.
               DxfMessage message = new DxfMessage(DxfStatus.WrongType, Severity.Error);
               message.Parameters.Add(StringLookup.GetString(90101), handle);
               message.Parameters.Add(StringLookup.GetString(90110), dxfObject.GetType());
               message.Parameters.Add(StringLookup.GetString(90105), typeof(TRecord));
               message.Parameters.Add(StringLookup.GetString(90092), arrayIndex);
               context.Messages.Add(message);
            }
         }
      }
   }
}
