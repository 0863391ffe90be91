/*
 * Shows the documents and media attached to the current record as a list of items. OnInitialize
 * looks up the viewer definition and fails when it has no images. Load, reload, data changes and
 * relevant stored-data changes all go through UpdateItems, which rebuilds only when the record's
 * primary key differs from the cached one. Reload and stored-data changes clear the cached key to
 * force a rebuild. A rebuild clears Items, bumps a load version and starts background loads, and
 * each load drops its results once a newer rebuild has started.
 */
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Framework.UI.Elements;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Services;
using WelriVio.Utility;
using System.IO;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Images
{
  public class ImageViewerElement : ElementBase
  {
    #region Fields

    private readonly IMetadata _metadata;
    private readonly IMediaHandler _mediaHandler;
    private readonly IDocumentHandler _documentHandler;
    private readonly IFileService _fileService;
    private CpiImageViewer _cpiImageViewer;
    private ObjPrimaryKey _objPrimaryKey;
    private bool _hasItems;
    /// <summary>
    /// Incremented on each rebuild; a loader keeps its own copy and adds nothing once they differ.
    /// For example, a load started at version 3 stops adding items after a key change moves the
    /// version to 4 and clears Items.
    /// </summary>
    private int _loadVersion;

    #endregion Fields


    #region Private properties / methods

    protected override BindingType BindingPropertyType { get => BindingType.Reference; }

    #endregion Private proprties / methods


    #region Constructors

    public ImageViewerElement(IMetadata metadata, IMediaHandler mediaHandler, IDocumentHandler documentHandler, ILogger logger, IFileService fileService)
    {
      _metadata = metadata;
      _mediaHandler = mediaHandler;
      _documentHandler = documentHandler;
      Logger = logger;
      _fileService = fileService;
    }

    #endregion Constructors


    #region Properties

    public CpiScaleMode Scale { get; private set; }

    public CpiImageViewerHeight Height { get; private set; }

    public int CurrentPosition { get; set; }

    public ILogger Logger { get; }

    public bool HasItems
    {
      get => _hasItems;
      set => SetProperty(ref _hasItems, value);
    }

    public ViewableCollection<ImageViewerItem> Items { get; } = new ViewableCollection<ImageViewerItem>();

    #endregion Properties


    #region Methods

    protected override bool OnInitialize()
    {
      _cpiImageViewer = _metadata.FindImageViewer(ProjectionName, Content.ImageViewer);

      // A missing viewer definition or an empty image list fails initialization, so the later
      // steps never run with a null definition.
      if (_cpiImageViewer?.Images == null || _cpiImageViewer.Images.Length == 0)
        return false;

      Label = _cpiImageViewer.Label;
      Scale = _cpiImageViewer.ScalingMode;
      Height = _cpiImageViewer.Height;

      return base.OnInitialize();
    }

    /// <summary>
    /// Opens the item by handing its picked file to the file service.
    /// </summary>
    public async Task OpenItemAsync(ImageViewerItem imageViewerItem)
    {
      await _fileService.LaunchFileAsync(imageViewerItem.PickedFile);
    }

    protected override bool OnLoad()
    {
      UpdateItems();
      return true;
    }

    protected override void OnReloadData()
    {
      base.OnReloadData();
      // Clearing the cached key makes HasKeyChanged report a change, so items reload even for the
      // same record.
      _objPrimaryKey = null;
      UpdateItems();
    }

    protected override void OnStoredDataChanged(DataChangeSet changeSet)
    {
      base.OnStoredDataChanged(changeSet);

      // Only stored changes to these attachment-related types trigger a forced reload; other
      // changes leave the items alone.
      if (changeSet.HasChanges<MediaLibrary>() ||
       changeSet.HasChanges<MediaLibraryItem>() ||
       changeSet.HasChanges<DocReferenceObject>() ||
       changeSet.HasChanges<MobileDocClass>() ||
       changeSet.HasChanges<EdmFile>())
      {
        _objPrimaryKey = null;
        UpdateItems();
      }
    }

    protected override void OnDataChanged()
    {
      base.OnDataChanged();
      // Reloads only if the record's key actually changed.
      UpdateItems();
    }

    private void UpdateItems()
    {
      if (HasKeyChanged())
      {
        // When the offline setting is set, it takes precedence over the general Enabled setting;
        // when the section is missing, RunCheck receives null.
        var documentsEnabled = RunCheck(_cpiImageViewer.Documents?.OfflineEnabled ?? _cpiImageViewer.Documents?.Enabled);
        var mediaEnabled = RunCheck(_cpiImageViewer.Media?.OfflineEnabled ?? _cpiImageViewer.Media?.Enabled);

        // Reset items
        HasItems = false;
        // The version is bumped before clearing, so loads still in flight see the mismatch and
        // stop adding to the new list.
        _loadVersion++;
        Items.Clear();

        if (documentsEnabled)
          ExecuteBackgroundTask(LoadDocumentItemsAsync());

        if (mediaEnabled)
          ExecuteBackgroundTask(LoadMediaItemsAsync());
      }
    }

    private async Task LoadMediaItemsAsync()
    {
      // With no record key there is nothing to look up, and the load ends without items.
      if (_objPrimaryKey != null)
      {
        try
        {
          // The version is captured before the first await so that a rebuild happening during the
          // fetch is detected.
          var version = _loadVersion;
          var media = await _mediaHandler.GetMediaAsync(ViewData?.Record?.EntityName, _objPrimaryKey.ToKeyRef());

          foreach (var mediaInfo in media)
          {
            try
            {
              var localFile = await _mediaHandler.GetLocalFileForMediaAsync(mediaInfo.MediaItem);

              // Files missing locally are skipped, as are all files once a newer rebuild has
              // started.
              if (await localFile.ExistsAsync() && version == _loadVersion)
              {
                // The display name is the media name plus the local file's lowercased extension,
                // so "Pump" and "photo.JPG" give "Pump.jpg".
                var pickedFile = new PickedFile
                {
                  Data = localFile,
                  FileName = mediaInfo.MediaItem.Name + System.IO.Path.GetExtension(localFile.FilePath).ToLower()
                };

                Items.Add(new MediaItem(pickedFile));
                HasItems = true;
              }
            }
            catch (System.Exception exception)
            {
              // A failure on one item is logged and the loop moves on to the next item.
              Logger.HandleException(ExceptionType.TimedOut, exception);
            }
          }
        }
        catch (System.Exception exception)
        {
          // A failure while fetching the list is logged and ends this load without items.
          Logger.HandleException(ExceptionType.TimedOut, exception);
        }
      }
    }

    private async Task LoadDocumentItemsAsync()
    {
      if (_objPrimaryKey != null)
      {
        try
        {
          var version = _loadVersion;
          var documents = await _documentHandler.GetDocumentInfosAsync(ViewData?.Record?.EntityName, _objPrimaryKey.ToKeyRef());

          foreach (var documentInfo in documents)
          {
            try
            {
              var localFile = await _documentHandler.GetLocalFileForDocumentAsync(documentInfo.EdmFile);

              if (await localFile.ExistsAsync() && version == _loadVersion)
              {
                // Same naming as for media, but the name comes from the document revision title.
                var pickedFile = new PickedFile
                {
                  Data = localFile,
                  FileName = documentInfo.DocumentRevision.Title + System.IO.Path.GetExtension(localFile.FilePath).ToLower()
                };

                Items.Add(new DocumentItem(pickedFile));
                HasItems = true;
              }
            }
            catch (System.Exception exception)
            {
              Logger.HandleException(ExceptionType.TimedOut, exception);
            }
          }
        }
        catch (System.Exception exception)
        {
          Logger.HandleException(ExceptionType.TimedOut, exception);
        }
      }
    }

    /// <summary>
    /// Compares the current record's key with the cached one and stores the new key as a side
    /// effect, so a repeated call with the same key returns false. Null against null counts as
    /// unchanged.
    /// </summary>
    private bool HasKeyChanged()
    {
      var currentKey = ViewData?.Record?.ToPrimaryKey();
      if (!Equals(_objPrimaryKey, currentKey))
      {
        _objPrimaryKey = currentKey;
        return true;
      }

      return false;
    }
    #endregion  Methods
  }
}
