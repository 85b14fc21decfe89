namespace QUAVIRA.Cad.Model
{
	public partial class DxfModel
	{
		private DxfHandledObject appIdControl_;
		private DxfHandledObject blockControl_;
		private DxfHandledObject dimensionStyleControl_;
		private DxfHandledObject layerControl_;
		private DxfHandledObject lineTypeControl_;
		private DxfHandledObject textStyleControl_;
		private DxfHandledObject ucsControl_;
		private DxfHandledObject viewControl_;
		private DxfHandledObject vPortControl_;
		private DxfHandledObject viewportEntityHeaderControl_;
		private DxfHandledObject collectionControl_;

		/// <summary>
		/// The control object of the application id table, which owns its records.
		/// The readers and writers name it
		/// AppIdHandle, AppIdTable and AppIdTableObject.
		/// </summary>
		public DxfHandledObject AppIdControl { get => appIdControl_; set => SetControl( ref appIdControl_, value ); }
		public DxfHandledObject AppIdHandle { get => appIdControl_; set => SetControl( ref appIdControl_, value ); }
		public DxfHandledObject AppIdTable { get => appIdControl_; set => SetControl( ref appIdControl_, value ); }
		public DxfHandledObject AppIdTableObject { get => appIdControl_; set => SetControl( ref appIdControl_, value ); }

		/// <summary>
		/// The control object of the block record table, which owns its records.
		/// The readers and writers name it
		/// BlockRecordHandle, BlockRecordTable and BlockTableObject.
		/// </summary>
		public DxfHandledObject BlockControl { get => blockControl_; set => SetControl( ref blockControl_, value ); }
		public DxfHandledObject BlockRecordHandle { get => blockControl_; set => SetControl( ref blockControl_, value ); }
		public DxfHandledObject BlockRecordTable { get => blockControl_; set => SetControl( ref blockControl_, value ); }
		public DxfHandledObject BlockTableObject { get => blockControl_; set => SetControl( ref blockControl_, value ); }

		/// <summary>
		/// The control object of the dimension style table, which owns its records.
		/// The readers and writers name it
		/// DimStyleControl, DimensionStyleHandle, DimensionStyleTable and DimensionStyleTableObject.
		/// </summary>
		public DxfHandledObject DimensionStyleControl { get => dimensionStyleControl_; set => SetControl( ref dimensionStyleControl_, value ); }
		public DxfHandledObject DimStyleControl { get => dimensionStyleControl_; set => SetControl( ref dimensionStyleControl_, value ); }
		public DxfHandledObject DimensionStyleHandle { get => dimensionStyleControl_; set => SetControl( ref dimensionStyleControl_, value ); }
		public DxfHandledObject DimensionStyleTable { get => dimensionStyleControl_; set => SetControl( ref dimensionStyleControl_, value ); }
		public DxfHandledObject DimensionStyleTableObject { get => dimensionStyleControl_; set => SetControl( ref dimensionStyleControl_, value ); }

		/// <summary>
		/// The control object of the layer table, which owns its records.
		/// The readers and writers name it
		/// LayerHandle, LayerTable and LayerTableObject.
		/// </summary>
		public DxfHandledObject LayerControl { get => layerControl_; set => SetControl( ref layerControl_, value ); }
		public DxfHandledObject LayerHandle { get => layerControl_; set => SetControl( ref layerControl_, value ); }
		public DxfHandledObject LayerTable { get => layerControl_; set => SetControl( ref layerControl_, value ); }
		public DxfHandledObject LayerTableObject { get => layerControl_; set => SetControl( ref layerControl_, value ); }

		/// <summary>
		/// The control object of the line type table, which owns its records.
		/// The readers and writers name it
		/// LineTypeHandle, LineTypeTable and LineTypeTableObject.
		/// </summary>
		public DxfHandledObject LineTypeControl { get => lineTypeControl_; set => SetControl( ref lineTypeControl_, value ); }
		public DxfHandledObject LineTypeHandle { get => lineTypeControl_; set => SetControl( ref lineTypeControl_, value ); }
		public DxfHandledObject LineTypeTable { get => lineTypeControl_; set => SetControl( ref lineTypeControl_, value ); }
		public DxfHandledObject LineTypeTableObject { get => lineTypeControl_; set => SetControl( ref lineTypeControl_, value ); }

		/// <summary>
		/// The control object of the text style table, which owns its records.
		/// The readers and writers name it
		/// TextStyleHandle, TextStyleTable and TextStyleTableObject.
		/// </summary>
		public DxfHandledObject TextStyleControl { get => textStyleControl_; set => SetControl( ref textStyleControl_, value ); }
		public DxfHandledObject TextStyleHandle { get => textStyleControl_; set => SetControl( ref textStyleControl_, value ); }
		public DxfHandledObject TextStyleTable { get => textStyleControl_; set => SetControl( ref textStyleControl_, value ); }
		public DxfHandledObject TextStyleTableObject { get => textStyleControl_; set => SetControl( ref textStyleControl_, value ); }

		/// <summary>
		/// The control object of the UCS table, which owns its records.
		/// The readers and writers name it
		/// UcsHandle, UcsTable and UcsTableObject.
		/// </summary>
		public DxfHandledObject UcsControl { get => ucsControl_; set => SetControl( ref ucsControl_, value ); }
		public DxfHandledObject UcsHandle { get => ucsControl_; set => SetControl( ref ucsControl_, value ); }
		public DxfHandledObject UcsTable { get => ucsControl_; set => SetControl( ref ucsControl_, value ); }
		public DxfHandledObject UcsTableObject { get => ucsControl_; set => SetControl( ref ucsControl_, value ); }

		/// <summary>
		/// The control object of the view table, which owns its records.
		/// The readers and writers name it
		/// ViewHandle, ViewTable and ViewTableObject.
		/// </summary>
		public DxfHandledObject ViewControl { get => viewControl_; set => SetControl( ref viewControl_, value ); }
		public DxfHandledObject ViewHandle { get => viewControl_; set => SetControl( ref viewControl_, value ); }
		public DxfHandledObject ViewTable { get => viewControl_; set => SetControl( ref viewControl_, value ); }
		public DxfHandledObject ViewTableObject { get => viewControl_; set => SetControl( ref viewControl_, value ); }

		/// <summary>
		/// The control object of the viewport configuration table, which owns its records.
		/// The readers and writers name it
		/// VPortHandle, VPortTable and VPortTableObject.
		/// </summary>
		public DxfHandledObject VPortControl { get => vPortControl_; set => SetControl( ref vPortControl_, value ); }
		public DxfHandledObject VPortHandle { get => vPortControl_; set => SetControl( ref vPortControl_, value ); }
		public DxfHandledObject VPortTable { get => vPortControl_; set => SetControl( ref vPortControl_, value ); }
		public DxfHandledObject VPortTableObject { get => vPortControl_; set => SetControl( ref vPortControl_, value ); }

		/// <summary>
		/// The control object of the viewport entity header table, which owns its records.
		/// The readers and writers name it
		/// VportEntityHeaderTable and ViewportEntityHeaderTableObject.
		/// </summary>
		public DxfHandledObject ViewportEntityHeaderControl { get => viewportEntityHeaderControl_; set => SetControl( ref viewportEntityHeaderControl_, value ); }
		public DxfHandledObject VportEntityHeaderTable { get => viewportEntityHeaderControl_; set => SetControl( ref viewportEntityHeaderControl_, value ); }
		public DxfHandledObject ViewportEntityHeaderTableObject { get => viewportEntityHeaderControl_; set => SetControl( ref viewportEntityHeaderControl_, value ); }

		/// <summary>
		/// The control object of the dictionary of named object collections.
		/// </summary>
		public DxfHandledObject CollectionControl { get => collectionControl_; set => SetControl( ref collectionControl_, value ); }

		/// <summary>
		/// Sets a table control object, registering it under its handle.
		/// </summary>
		private void SetControl( ref DxfHandledObject field, DxfHandledObject value )
		{
			field = value;
			if ( value != null )
			{
				AssignHandle( value );
			}
		}
	}
}
