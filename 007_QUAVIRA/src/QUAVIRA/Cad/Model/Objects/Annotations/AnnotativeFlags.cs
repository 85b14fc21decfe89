using System;
using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Model.Tables;


namespace QUAVIRA.Cad.Model.Objects.Annotations
{
	/// <summary>
	/// "AcadAnnotative" extended data XData representation.
	/// </summary>
	internal class AnnotativeFlags
	{
		#region Instance Methods

		/// <summary>
		/// Determines whether the <see cref="DxfHandledObject"/> is annotative.
		/// </summary>
		/// <param name="dxfHandledObject">The <see cref="DxfHandledObject"/> to check.</param>
		/// <param name="dxfModel">The model whose application ids are looked up.</param>
		/// <returns>True iff the <see cref="DxfHandledObject"/> is annotative.</returns>
		public static bool ReadAnnotativeFlag(DxfHandledObject dxfHandledObject, DxfModel dxfModel)
		{
			// Only the second and later values of the value collection are flag values here. The
			// first holds the 1 that Store writes.
			DxfExtendedData.ValueCollection annotativeData = GetExtendedValues(dxfHandledObject, dxfModel);
			if (annotativeData == null || annotativeData.Count < 2)
				return false;
			DxfExtendedData.Int16 int16Value = annotativeData[1] as DxfExtendedData.Int16;
			if (int16Value == null)
				return false;
			return int16Value.Value != 0;
		}

		public static bool ReadScaleFlag(DxfHandledObject dxfHandledObject, DxfModel dxfModel)
		{
			DxfExtendedData.ValueCollection annotativeData = GetExtendedValues(dxfHandledObject, dxfModel);
			// The scale flag is the third value of the collection; a missing or non Int16 value
			// counts as false.
			if (annotativeData == null || annotativeData.Count < 3)
				return false;
			DxfExtendedData.Int16 int16Value = annotativeData[2] as DxfExtendedData.Int16;
			if (int16Value == null)
				return false;
			return int16Value.Value != 0;		
		}

		/// <summary>
		/// Retrieves the annotative data associated with a <see cref="DxfHandledObject"/>.
		/// </summary>
		/// <param name="dxfHandledObject">The <see cref="DxfHandledObject"/> whose
		/// annotative data to retrieve.</param>
		/// <returns>The <see cref="AnnotativeFlags"/> associated with the
		/// specified <see cref="DxfHandledObject"/>, or an empty
		/// <see cref="AnnotativeFlags"/> instance in case no data is
		/// associated.</returns>
		public static AnnotativeFlags Load(DxfHandledObject dxfHandledObject)
		{
			// Flags not found in the data stay false.
			AnnotativeFlags result = new AnnotativeFlags();
			DxfExtendedData.ValueCollection annotativeData = GetExtendedValues(dxfHandledObject, dxfHandledObject.Model);
			if (annotativeData != null && annotativeData.Count > 1)
			{
				DxfExtendedData.Int16 int16Value = annotativeData[1] as DxfExtendedData.Int16;
				if (int16Value != null)
					result.isAnnotative = int16Value.Value != 0;
				if (annotativeData.Count > 2)
				{
					DxfExtendedData.Int16 int16value = annotativeData[2] as DxfExtendedData.Int16;
					if (int16value != null)
						result.shouldPersist = int16value.Value != 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Associates annotative data with a <see cref="DxfHandledObject"/>.
		/// </summary>
		/// <param name="dxfHandledObject">The <see cref="DxfHandledObject"/> to associate
		/// the annotative data with.</param>
		/// <param name="annotativeData">The <see cref="AnnotativeFlags"/> to associate with
		/// the specified <paramref name="dxfHandledObject"/>, or null to remove annotative
		/// data from <paramref name="dxfHandledObject"/>'s extended data.</param>
		public static void Store(DxfHandledObject dxfHandledObject,
			AnnotativeFlags annotativeData)
		{
			if (dxfHandledObject == null)
				return;
			if (annotativeData == null)
			{
				// Removing needs no new application id. If the model or the id is missing, nothing
				// is stored under it, so there is nothing to remove.
				DxfAppId annotativeAppId;
				if (dxfHandledObject.Model == null ||
					!dxfHandledObject.Model.AppIds.TryGetValue(StringLookup.GetString(16526), out annotativeAppId))
				return;
				dxfHandledObject.ExtendedDataCollection.Remove(annotativeAppId);
			}
			else
			{
				if (dxfHandledObject.Model == null)
					return;
				DxfExtendedData annotative;
				DxfExtendedData.ValueCollection annotativeValueCollection;
				if (dxfHandledObject.ExtendedDataCollection.TryGetValue(GetOrCreateAppId(dxfHandledObject.Model), out annotative))
				{
					// A record that does not have a value collection in its second slot is
					// rebuilt, so only the expected layout is left.
					if (annotative.Values.Count < 2 ||
						!(annotative.Values[1] is DxfExtendedData.ValueCollection))
					{
						annotative.Values.Clear();
						annotative.Values.Add(new DxfExtendedData.String(StringLookup.GetString(16511)));
						annotativeValueCollection = new DxfExtendedData.ValueCollection();
						annotative.Values.Add(annotativeValueCollection);
					}
					else
						annotativeValueCollection = annotative.Values[1] as DxfExtendedData.ValueCollection;
					// The collection is cleared and refilled with 1, the annotative flag and the
					// scale flag; the flags are written as 0 or 1.
					annotativeValueCollection.Clear();
					annotativeValueCollection.Add(new DxfExtendedData.Int16(1));
					annotativeValueCollection.Add(new DxfExtendedData.Int16(annotativeData.isAnnotative ? (short)1 : (short)0));
					annotativeValueCollection.Add(new DxfExtendedData.Int16(annotativeData.shouldPersist ? (short)1 : (short)0));
					
				}
				else
				{
					annotative = new DxfExtendedData(GetOrCreateAppId(dxfHandledObject.Model));
					annotative.Values.Add(new DxfExtendedData.String(StringLookup.GetString(16511)));
					annotativeValueCollection = new DxfExtendedData.ValueCollection();
					annotative.Values.Add(annotativeValueCollection);
					annotativeValueCollection.Add(new DxfExtendedData.Int16(1));
					annotativeValueCollection.Add(new DxfExtendedData.Int16(annotativeData.isAnnotative ? (short)1 : (short)0));
					annotativeValueCollection.Add(new DxfExtendedData.Int16(annotativeData.shouldPersist ? (short)1 : (short)0));

					dxfHandledObject.ExtendedDataCollection.Add(annotative);
				}
			}
		}

		/// <summary>
		/// Adds the application id to the model when it is missing, so storing can always find an
		/// id. The model must not be null.
		/// </summary>
		internal static DxfAppId GetOrCreateAppId(DxfModel model)
		{
			DxfAppId annotativeAppId;
			if (!model.AppIds.TryGetValue(StringLookup.GetString(16480), out annotativeAppId))
			{
				annotativeAppId = new DxfAppId(StringLookup.GetString(16480));
				model.AppIds.Add(annotativeAppId);
			}
			return annotativeAppId;
		}

		public static DxfExtendedData.ValueCollection GetExtendedValues(DxfHandledObject dxfHandledObject, DxfModel dxfModel)
		{
			
			// Returns null when there is no object, no extended data, no model, no registered
			// application id, no record, or no value collection in the record's second slot.
			if (dxfHandledObject == null || !dxfHandledObject.HasExtendedData   )
				return null;
			DxfAppId annotativeAppId;
			if (dxfModel == null ||!dxfModel.AppIds.TryGetValue(StringLookup.GetString(16465), out annotativeAppId)  )
				return null;
			DxfExtendedData annotativeData;
			if (!dxfHandledObject.ExtendedDataCollection.TryGetValue(annotativeAppId, out annotativeData))
			{
				return null;
			}

			DxfExtendedData.ValueCollection annotativeValueCollection = null;
			if (annotativeData.Values.Count > 1)
				annotativeValueCollection = annotativeData.Values[1] as DxfExtendedData.ValueCollection;
			return annotativeValueCollection;
			
		}
		#endregion
		
		#region Private Fields
		private bool isAnnotative;
		private bool shouldPersist;

		public const string AppIdName = "AcadAnnotative";
		#endregion

		#region Properties

		/// <summary>
		/// Flag indicating whether the object is annotative.
		/// </summary>
		public bool IsAnnotative
		{
			get { return isAnnotative; }
			set { isAnnotative = value; }
		}

		public bool HasScaleList
		{
			get { return shouldPersist; }
			set { shouldPersist = value; }
		}	
		#endregion

	}
}
