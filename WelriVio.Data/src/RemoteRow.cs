using System;
using System.Text;
using WelriVio.Database;

namespace WelriVio.Data
{
  /// <summary>
  /// Base class for all entities in the database.
  /// </summary>
  public class RemoteRow : RowBase
  {
    private String _arraySourceName;
    private String _objKey;
    private String _etag;
    private String _primaryKeyString;
    private String _sessionId;
    public String TableName { get; }

    /// <summary>
    /// EntitySetName is used for database operations, eg. folder for 2-tier
    /// </summary>
    public String EntitySetName { get; set; }

    /// <summary>
    /// Source of row in array table
    /// </summary>
    [Column( Storage = "_arraySourceName", MaxLength = 200 )]
    public String ArraySourceName
    {
      get
      {
        return _arraySourceName;
      }

      set
      {
        SetProperty( ref _arraySourceName, value, "ArraySourceName" );
      }
    }


    /// <summary>
    /// ObjKey for database representation
    /// </summary>
    [Column( Storage = "_objKey", MaxLength = 200 )]
    public String ObjKey
    {
      get
      {
        return _objKey;
      }

      set
      {
        SetProperty( ref _objKey, value, "ObjKey" );
      }
    }

    /// <summary>
    /// ETag server provided
    /// </summary>
    [Column( Storage = "_etag", MaxLength = 200 )]
    public String ETag
    {
      get
      {
        return _etag;
      }

      set
      {
        SetProperty( ref _etag, value, "ETag" );
      }
    }

    /// <summary>
    /// Primary key for database representation
    /// </summary>
    [Column( Storage = "_primaryKeyString", MaxLength = 200 )]
    public String PrimaryKeyString
    {
      get
      {
        return _primaryKeyString;
      }

      set
      {
        SetProperty( ref _primaryKeyString, value, "PrimaryKeyString" );
      }
    }

    /// <summary>
    /// Session id for database representation
    /// </summary>
    [Column( Storage = "_sessionId", MaxLength = 200 )]
    public String SessionId
    {
      get
      {
        return _sessionId;
      }

      set
      {
        SetProperty( ref _sessionId, value, "SessionId" );
      }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="RemoteRow"/> class.
    /// </summary>
    public RemoteRow( String tableName )
    {
      TableName = tableName;
    }

    /// <summary>
    /// Returns a unique entity string for this row given structure of the application.
    /// The returned string is used throughout CRDT as unique identifier for a certain data row for any given table.
    /// </summary>
    public String GetRowIdentifier(IMetaModel metaModel)
    {
      // An ObjKey, when set, takes precedence over the column key; the "#" prefix keeps it
      // separate from key-separated values.
      if(!String.IsNullOrWhiteSpace(ObjKey))
      {
        return "#" + ObjKey;
      }

      var key = Data.ObjPrimaryKey.FromPrimaryKey( metaModel, this );
      // Null when no table or no complete key can be resolved for this row.
      return key != null ? key.ToKeySeparatedValues() : null;
    }


    /// <summary>
    /// Returns the etag constructed using objid and objversion
    /// </summary>
    public string GetETagString()
    {
      var strETag = string.Empty;
      // Both the id and version are needed; otherwise an empty string, not null, is returned.
      if ( !string.IsNullOrEmpty( ObjId ) && !string.IsNullOrEmpty( ObjVersion ))
      {
        // The weak tag "W/\"id:version\"" is Base64-encoded in UTF-8 and wrapped again as a weak
        // tag.
        var tagString = string.Concat( "W/\"", ObjId, ":", ObjVersion, "\"" );
        var base64EncodedBytes = Convert.ToBase64String( Encoding.UTF8.GetBytes( tagString ) );
        strETag = string.Concat( "W/\"", base64EncodedBytes, "\"" );
      }
      return strETag;
    }

    /// <summary>
    /// Returns the Primary Keys String format "ContractNo=12^Code=34"
    /// </summary>
    /// <returns>The primary key string "ContractNo=12^Code=34"</returns>
    public string GetPrimaryKeysString(IMetaModel metaModel, string projection)
    {
      var key = Data.ObjPrimaryKey.FromPrimaryKey( metaModel, this );
      // Null when no key can be built; string values are quoted but not URL-encoded.
      return key == null ? null : key.ToFormattedKeyRef( projection );
    }
  }
}
