/*
 * Fills in the thumbnail of a picture summary. It finds the picture's local file through the
 * picture handler, takes the Windows thumbnail of that file and loads it into a BitmapImage that
 * XAML can bind to. UpdatePictureThumbnail fetches only when no thumbnail is set yet.
 * GetPictureThumbnailAsync catches and logs any failure, then returns null.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using Prism.Events;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media.Imaging;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class AppPicturesListData : PicturesListData
    {
        private readonly IPictureHandler _pictureHandler;
        /// <summary>
        /// The same logger instance is also passed to the base class.
        /// </summary>
        private readonly ILogger _logger;

        public AppPicturesListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator, IPictureHandler pictureHandler, ILogger logger)
            : base(data, uiController, eventAggregator, logger)
        {
            _pictureHandler = pictureHandler;
            _logger = logger;
        }

        public override async void UpdatePictureThumbnail(PictureSummary pictureSummary)
        {
            if (pictureSummary.FileThumnail == null)
            {
                // No try block is needed here because GetPictureThumbnailAsync catches its own
                // lookup and conversion failures and returns null.
                pictureSummary.FileThumnail = await GetPictureThumbnailAsync(pictureSummary.Picture);
            }
        }

        private async Task<BitmapImage> GetPictureThumbnailAsync(MobileWorkOrderPictureRow picture)
        {
            try
            {
                var localFile = await _pictureHandler.GetLocalFileForPictureAsync(picture);
                if (await localFile.ExistsAsync())
                {
                    var file = await localFile.GetStorageFileAsync();
                    if (file != null)
                    {
                        var thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem);
                        var bitmapImage = new BitmapImage();
                        // The thumbnail stream has to be loaded into the bitmap before the image
                        // can be shown.
                        await bitmapImage.SetSourceAsync(thumbnail);
                        return bitmapImage;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the method falls through to return null, so the
                // thumbnail stays unset and a later call can retry.
                _logger.HandleException(ExceptionType.Error, ex);
            }

            return null;
        }
    }
}
