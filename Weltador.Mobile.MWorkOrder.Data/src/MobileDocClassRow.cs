using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// Rows of this class map to a local table that holds at most one row per DocClass, as the
   /// unique index below requires.
   /// </summary>
   [Table(
      )]
   [Index( Name = "ix_mobile_doc_class", Unique = true, Columns = "DocClass" )]
   public class MobileDocClassRow : RowBase
   {
      private bool? _defaultWebClient;
      private string _docClass;
      private string _docName;
      private string _firstRevision;
      /// <summary>
      /// Nullable so a class with no size limit can be stored; a null here means no maximum is set,
      /// not zero.
      /// </summary>
      private double? _maxDocSize;
      /// <summary>
      /// FndBoolean? is nullable, so each flag here has three states: set, cleared, and not given.
      /// </summary>
      private FndBoolean? _mobDocClass;
      private FndBoolean? _mobileDefault;
      private FndBoolean? _newInMobile;
      private string _numberGenerator;
      private FndBoolean? _pushToMobile;
      private FndBoolean? _releasedDocuments;

      /// <summary>
      /// The empty constructor lets the data layer create rows before filling their columns.
      /// </summary>
      public MobileDocClassRow()
      {
      }

      /// <summary>
      /// Description: Whether documents of this class are uploaded by default; not set counts as yes.
      /// </summary>
      [Column( Storage = "_defaultWebClient" )]
      public bool? DefaultWebClient
      {
         get { return _defaultWebClient; }
         set
         {
            if (_defaultWebClient != value)
               SetProperty( ref _defaultWebClient, value, "DefaultWebClient" );
         }
      }

      /// <summary>
      /// Description: Defines a unique identity for related Documents/objects.
      /// 
      /// Indefinite Article: a
      /// </summary>
      [Column( Storage = "_docClass", Mandatory = true )]
      public string DocClass
      {
         get { return _docClass; }
         set
         {
            // The guard skips SetProperty when the value is unchanged, so reassigning the same
            // class raises no change notice.
            if (_docClass != value)
               SetProperty( ref _docClass, value, "DocClass" );
         }
      }

      /// <summary>
      /// Description: Descriptive part of Document Class ID.
      /// </summary>
      [Column( Storage = "_docName" )]
      public string DocName
      {
         get { return _docName; }
         set
         {
            if (_docName != value)
               SetProperty( ref _docName, value, "DocName" );
         }
      }

      /// <summary>
      /// Description: The first revision number generated and assigned to the related Document/objects  that belong in the Document Class.
      /// </summary>
      [Column( Storage = "_firstRevision" )]
      public string FirstRevision
      {
         get { return _firstRevision; }
         set
         {
            if (_firstRevision != value)
               SetProperty( ref _firstRevision, value, "FirstRevision" );
         }
      }

      /// <summary>
      /// Description: Maximum file size for any documents of this class, in Kilobytes.
      /// </summary>
      [Column( Storage = "_maxDocSize" )]
      public double? MaxDocSize
      {
         get { return _maxDocSize; }
         set
         {
            // Comparing two nullable doubles is true when only one is null, so clearing the size
            // from a value raises a notice, while null to null does not.
            if (_maxDocSize != value)
               SetProperty( ref _maxDocSize, value, "MaxDocSize" );
         }
      }

      /// <summary>
      /// Description: Identifies this Document Class as a Mobile Document Class.
      /// </summary>
      [Column( Storage = "_mobDocClass" )]
      public FndBoolean? MobDocClass
      {
         get { return _mobDocClass; }
         set
         {
            if (_mobDocClass != value)
               SetProperty( ref _mobDocClass, value, "MobDocClass" );
         }
      }

      /// <summary>
      /// Description: I this Mobile Document Class  is the default for new documents in the Upload process
      /// </summary>
      [Column( Storage = "_mobileDefault" )]
      public FndBoolean? MobileDefault
      {
         get { return _mobileDefault; }
         set
         {
            if (_mobileDefault != value)
               SetProperty( ref _mobileDefault, value, "MobileDefault" );
         }
      }

      /// <summary>
      /// Description: Specifies if a mobile document class is new in the mobile application.
      /// </summary>
      [Column( Storage = "_newInMobile" )]
      public FndBoolean? NewInMobile
      {
         get { return _newInMobile; }
         set
         {
            if (_newInMobile != value)
               SetProperty( ref _newInMobile, value, "NewInMobile" );
         }
      }

      /// <summary>
      /// Description: Method by which Document/object Number and Document Revision are used/generated for each Document/object  in the Document Class.
      /// </summary>
      [Column( Storage = "_numberGenerator" )]
      public string NumberGenerator
      {
         get { return _numberGenerator; }
         set
         {
            if (_numberGenerator != value)
               SetProperty( ref _numberGenerator, value, "NumberGenerator" );
         }
      }

      /// <summary>
      /// Description: Specifies if a mobile document class is to be pushed from the backend to the mobile application.
      /// </summary>
      [Column( Storage = "_pushToMobile" )]
      public FndBoolean? PushToMobile
      {
         get { return _pushToMobile; }
         set
         {
            if (_pushToMobile != value)
               SetProperty( ref _pushToMobile, value, "PushToMobile" );
         }
      }

      /// <summary>
      /// Description: This indicater controls whether the documents can be live or are always static.
      /// </summary>
      [Column( Storage = "_releasedDocuments" )]
      public FndBoolean? ReleasedDocuments
      {
         get { return _releasedDocuments; }
         set
         {
            if (_releasedDocuments != value)
               SetProperty( ref _releasedDocuments, value, "ReleasedDocuments" );
         }
      }
   }
}
