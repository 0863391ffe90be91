/*
 * Turns the JSON object carried by an incoming message into MessageData rows for the local model.
 * GetMessageData picks the path: for CheckData messages, every top-level property becomes one
 * string value in a single row. Otherwise each property names a server table whose object, or
 * array of objects, is mapped column by column through the meta model. Unknown tables and columns
 * are gathered in a dictionary during extraction and logged as warnings at the end, while a value
 * that fails to deserialize is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Weltador.Cloud.Client;
using WelriVio.Data.Sync;
using WelriVio.Database;
using WelriVio.Utility;
using Newtonsoft.Json.Linq;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.Services.Comm.TouchApps
{
	internal class JsonMessageIn : MessageIn
	{
		internal JObject TableData { get; set; }
		internal ILogger Logger { get; set; }
		/// <summary>
		/// When false, unknown tables and columns are still skipped but no warnings are written.
		/// </summary>
		internal bool WarnOnMissingLocals { get; set; } = true;

		public override string DebugString => $"{base.DebugString} - {TableData}";

		public override MessageData GetMessageData( IMetaModel metaModel )
		{
			var messageInData = new MessageData();
			if( TableData != null )
			{
				if( MessageType == MessageType.CheckData )
				{
					// No table name is set here; each value is stored as its JSON text, without
					// any column lookup.
					messageInData.TableData = ExtractPrimaryKeyData( TableData );
				}
				else
				{
					messageInData.TableData = ExtractTableData( metaModel, TableData );
				}
			}
			else if( Logger != null )
			{
				Logger.Warning( "Received message without message text (Check failed transations)." );
			}

			return messageInData;
		}

		private IEnumerable<MessageTableData> ExtractPrimaryKeyData( JObject data )
		{
			var rowDataDictionary = new Dictionary<string, object>();
			foreach( var dataMember in data )
			{
				rowDataDictionary[dataMember.Key] = dataMember.Value.ToString();
			}

			var tableData = new MessageTableData();
			tableData.RowData = new MessageRowData() { Data = rowDataDictionary };
			return new[] { tableData };
		}

		private IEnumerable<MessageTableData> ExtractTableData( IMetaModel metaModel, JObject data )
		{
			var rowDataList = new List<MessageTableData>();
			// Keyed by table name: an empty set means the table itself was not found, and a
			// non-empty set holds column keys with no matching member.
			var missingFields = new Dictionary<string, HashSet<string>>();

			foreach( var property in data )
			{
				var tableName = property.Key;
				var table = metaModel.GetTableFromServerName( tableName );

				if( table != null )
				{
					var row = property.Value as JObject;
					if( row != null )
					{
						var tableData = new MessageTableData();
						tableData.TableName = tableName;
						tableData.RowData = ExtractRowData( table, row, missingFields );
						rowDataList.Add( tableData );
					}
					else
					{
						// A property whose value is neither an object nor an array adds no rows
						// and no warning.
						var rows = property.Value as JArray;
						if( rows != null )
						{
							// The foreach casts each array element to JObject, so an element of
							// any other kind throws.
							foreach( JObject dataRow in rows )
							{
								var tableData = new MessageTableData();
								tableData.TableName = tableName;
								tableData.RowData = ExtractRowData( table, dataRow, missingFields );
								rowDataList.Add( tableData );
							}
						}
					}
				}
				else
				{
					if( !missingFields.ContainsKey( tableName ) )
					{
						missingFields[tableName] = new HashSet<string>();
					}
				}
			}

			// Show warnings
			if( Logger != null && WarnOnMissingLocals )
			{
				foreach( var kvp in missingFields )
				{
					if( kvp.Value.Count == 0 )
					{
						Logger.Warning( "JsonMessageIn-ExtractTableData: Failed to find local table {0}", kvp.Key );
					}
					else
					{
						foreach( var dataMember in kvp.Value )
						{
							Logger.Warning( "JsonMessageIn-ExtractRowData: Failed to find data member in local table: {0}.{1}",
								kvp.Key, dataMember );
						}
					}
				}
			}

			return rowDataList;
		}

		private MessageRowData ExtractRowData( IMetaTable table , JObject data , Dictionary<string , HashSet<string>> missingFields )
		{
			var rowData = new MessageRowData();
			var destRowData = new Dictionary<string , object>();
			rowData.Data = destRowData;

			foreach( var dataMember in data )
			{
				// Keys match column names by exact, case-sensitive string equality.
				var member = table.DataMembers.FirstOrDefault( x => x.ColumnName == dataMember.Key );

				if( member != null )
				{
					object value;
					try
					{
						value = DeserializeValue( member , dataMember.Value );
					}
					catch( Exception )
					{
						if( Logger != null )
						{
							Logger.Error( "JsonMessageIn-ExtractRowData: Failed to deserialize '{0}' into {1}.{2}",
								dataMember.Value.ToString(), table.TableName, member.ColumnName );
						}
						// Rethrowing ends the whole extraction, so a single bad value means no
						// MessageData is returned.
						throw;
					}
					destRowData[member.ColumnName] = value;
				}
				else
				{
					HashSet<string> dataMembers;
					if( !missingFields.TryGetValue( table.TableName , out dataMembers ) )
					{
						dataMembers = new HashSet<string>();
						missingFields[table.TableName] = dataMembers;
					}
					dataMembers.Add( dataMember.Key );
				}
			}

			return rowData;
		}

		private object DeserializeValue( IMetaDataMember dataMember , JToken value )
		{
			// Null, undefined and empty-string tokens all become null before any type-specific
			// handling.
			if( value.Type == JTokenType.Null || value.Type == JTokenType.Undefined || ( value.Type == JTokenType.String && ( string ) value == string.Empty ) )
			{
				return null;
			}

			// Enumerated columns read the token as a string, which is mapped through
			// EnumerationHelper when an enum type is known and kept raw otherwise.
			if( dataMember.Enumeration != null )
			{
				if( dataMember.Enumeration.EnumType != null )
				{
					return EnumerationHelper.LocalValue( dataMember.Enumeration , ( string ) value );
				}
				else
				{
					return ( string ) value;
				}
			}
			else if( dataMember.ColumnType.GetNonNullableType() == typeof(DateTime) )
			{
				DateTime parsedValue;
				// The value is parsed as local time; a string that does not match this exact
				// format falls through to the general conversion below.
				if( DateTime.TryParseExact( ( string ) value , "yyyy-MM-dd-HH.mm.ss" ,
					CultureInfo.InvariantCulture , DateTimeStyles.AssumeLocal , out parsedValue ) )
				{
					return parsedValue;
				}
			}

			// General path, also reached by DateTime values in other formats: Json.NET converts
			// the token to the column's declared type and throws if it cannot.
			return value.ToObject( dataMember.ColumnType );
		}
	}
}
