using System.Collections.Generic;
using System.Text;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// A message about a drawing, such as a repair or an error met while reading it: a status, a
	/// severity, a text and named parameters.
	/// </summary>
	public class DxfMessage
	{
		private readonly DxfStatus status_;
		private readonly Severity severity_;
		private readonly string message_;
		private readonly ParameterCollection parameters_ = new ParameterCollection();

		// Names of the parameters that the readers give their messages.
		public const string k_actualStr = "Actual";
		public const string k_correctedNameStr = "CorrectedName";
		public const string k_expectedStr = "Expected";
		public const string k_handleStr = "Handle";
		public const string k_itemIndexStr = "ItemIndex";
		public const string k_nameStr = "Name";
		public const string k_ownerStr = "Owner";
		public const string k_tableNameStr = "TableName";
		public const string k_valueStr = "Value";
		public const string k_VertexIndexStr = "VertexIndex";

		/// <summary>
		/// A message; the extra values are kept as parameters named by their position and, where
		/// the text has placeholders, fill them.
		/// </summary>
		public DxfMessage( DxfStatus status, Severity severity, string message = null, params object[] parameters )
		{
			status_ = status;
			severity_ = severity;
			message_ = message;
			if ( parameters != null )
			{
				for ( int i = 0; i < parameters.Length; i++ )
				{
					parameters_.Add( i.ToString(), parameters[i] );
				}
			}
		}

		/// <summary>
		/// What the message reports.
		/// </summary>
		public DxfStatus Status
		{
			get { return status_; }
		}

		/// <summary>
		/// How severe the reported matter is.
		/// </summary>
		public Severity Severity
		{
			get { return severity_; }
		}

		/// <summary>
		/// The text of the message, as given.
		/// </summary>
		public string Message
		{
			get { return message_; }
		}

		/// <summary>
		/// The named values of the message.
		/// </summary>
		public ParameterCollection Parameters
		{
			get { return parameters_; }
		}

		/// <summary>
		/// The status, the severity and the text with its parameters: filled into the text's
		/// placeholders where it has them, else appended.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			text.Append( severity_ ).Append( ": " ).Append( status_ );
			if ( message_ != null )
			{
				text.Append( ": " );
				if ( message_.Contains( "{0" ) )
				{
					object[] values = new object[parameters_.Count];
					for ( int i = 0; i < values.Length; i++ )
					{
						values[i] = parameters_[i].Value;
					}
					text.AppendFormat( message_, values );
					return text.ToString();
				}
				text.Append( message_ );
			}
			foreach ( KeyValuePair<string, object> parameter in parameters_ )
			{
				text.Append( parameter.Value );
			}
			return text.ToString();
		}

		/// <summary>
		/// The parameters of a message, in the order they were added.
		/// </summary>
		public class ParameterCollection : List<KeyValuePair<string, object>>
		{
			/// <summary>
			/// Adds a named value.
			/// </summary>
			public void Add( string name, object value )
			{
				Add( new KeyValuePair<string, object>( name, value ) );
			}
		}
	}
}
