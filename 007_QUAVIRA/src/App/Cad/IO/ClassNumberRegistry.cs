using System;
using System.Collections.Generic;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.IO {
  internal class ClassNumberRegistry {
    /// <summary>
    /// We'll hand this class to other converters, and if need be they can access simple
    /// facilities through this.
    /// </summary>
    public readonly ClassLookup Lookup;

    private Dictionary<Type, short> classNumbers = new Dictionary<Type, short>();
    /// <summary>
    /// The model we're writing.
    /// </summary>
    private DxfModel model;

    public ClassNumberRegistry(DxfModel model) {
      this.model = model;
      this.Lookup = new ClassLookup(model);
    }

    /// <summary>
    /// We determine and store the class number of the provided entity, if it hasn't
    /// already been determined.
    /// </summary>
    /// <param name="entity">An entity in the model.</param>
    public void RegisterClass(DxfHandledObject entity) {
      Type type = entity.GetType();
      // The class is looked up once per runtime type. Later entities of the same type reuse the
      // stored number.
      if (!classNumbers.ContainsKey(type)) {
        DxfClass obj = entity.GetDxfClass(model);
        if (obj != null) {
          classNumbers.Add(type, obj.ClassNumber);
        } else {
          // -1 records that the model has no class for this type, so the failed lookup is not
          // repeated.
          classNumbers.Add(type, -1);
        }
      }
    }

    /// <summary>
    /// Returns the entity/object class number of the provided entity. The class number
    /// must be determined first from some other entity of the same class, hence this
    /// getter is normally only called on the second entity of a particular type in case
    /// of multiple entities of the same type.
    /// </summary>
    /// <param name="entity">An entity of which to get the DXF class number.</param>
    /// <returns>The class number of the provided entity.</returns>
    public short GetClassNumber(DxfHandledObject entity) {
      short value = -1;
      // Unregistered types are registered on demand, so calling RegisterClass first is not
      // required.
      if (!classNumbers.TryGetValue(entity.GetType(), out value)) {
        RegisterClass(entity);
        if (!classNumbers.TryGetValue(entity.GetType(), out value)) {
          throw new Exception(global::StringLookup.GetString(59193) + entity.GetType() + global::StringLookup.GetString(59148));
        }
      }
      // A cached -1 means the type has no class in the model, and this throws on every call for
      // that type.
      if (value < 0) {
        throw new Exception(global::StringLookup.GetString(59146) + entity.GetType() + global::StringLookup.GetString(59148));
      }
      return value;
    }

    internal class ClassLookup {
      public readonly DxfClass ModelClass;
      public ClassLookup(DxfModel model) {
        this.ModelClass = DxfClass.GetModelClass(model.Classes);
      }
    }
  }
}
