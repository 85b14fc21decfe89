using System;
using System.Globalization;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Builders;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// The DXF groups every handled object has beside its own data.
	/// </summary>
	public partial class DxfHandledObject
	{
		/// <summary>
		/// Reads a group that every handled object has, standing on it in a DXF file: the handle
		/// (5), the owner (330), a subclass marker (100), the extension dictionary and reactors
		/// (102) and the extended data of an application (1001). Returns true when the group was
		/// read and the reader moved past it; false leaves the reader where it is.
		/// </summary>
		internal bool TryReadCommonGroup( DxfReader reader, HandledObjectBuilder builder )
		{
			GroupValue token = reader.CurrentToken;
			switch ( token.GroupCode )
			{
				case 5:
					if ( token.Value is string )
						SetHandle( (string)token.Value );
					else
						SetHandle( Convert.ToUInt64( token.Value, CultureInfo.InvariantCulture ) );
					break;
				case 330:
					builder.OwnerHandle = Convert.ToUInt64( token.Value, CultureInfo.InvariantCulture );
					break;
				case 100:
					break;
				case 102:
					ReadExtensionDictionary( reader, builder );
					break;
				case 1001:
					Tables.DxfAppId appId;
					reader.Model.AppIds.TryGetValue( (string)token.Value, out appId );
					ExtendedDataCollection.Add( new DxfExtendedData( appId, DxfExtendedData.ValueCollection.Read( builder, reader ) ) );
					return true;
				default:
					return false;
			}
			reader.AdvanceToken();
			return true;
		}

		/// <summary>
		/// Reads a 102 group of a DXF file, standing on its opening "{NAME" and leaving the
		/// reader on its closing "}": the handle of the extension dictionary
		/// ({ACAD_XDICTIONARY, 360) or of the reactors ({ACAD_REACTORS, 330) goes to the builder;
		/// the groups of other applications are passed over.
		/// </summary>
		internal static void ReadExtensionDictionary( DxfReader reader, HandledObjectBuilder builder )
		{
			string name = (string)reader.CurrentToken.Value;
			reader.AdvanceToken();
			while ( reader.CurrentToken.GroupCode != 0 && !( reader.CurrentToken.GroupCode == 102 && (string)reader.CurrentToken.Value == "}" ) )
			{
				GroupValue token = reader.CurrentToken;
				if ( name == "{ACAD_XDICTIONARY" && token.GroupCode == 360 )
					builder.ExtensionDictionaryHandle = Convert.ToUInt64( token.Value, CultureInfo.InvariantCulture );
				else if ( name == "{ACAD_REACTORS" && token.GroupCode == 330 )
					builder.AddReactorHandle( Convert.ToUInt64( token.Value, CultureInfo.InvariantCulture ) );
				reader.AdvanceToken();
			}
		}
	}
}
