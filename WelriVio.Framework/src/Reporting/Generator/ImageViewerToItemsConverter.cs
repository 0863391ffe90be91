/*
 * Builds one report entry from an image viewer element and appends it to the report. If the
 * element is visible, each document item contributes only its picked file's name, and each media
 * item is read fully into memory, base64-encoded and added as an image sized by the element's
 * height. A media item that fails to read is logged and skipped, so the remaining items are still
 * converted. Hidden elements add nothing, and the method returns true whenever it completes.
 */
using WelriVio.Framework.UI.Images;
using WelriVio.Reporting.Report;
using WelriVio.Utility;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.Framework.Reporting.Generator;

/// <summary>
/// Class responsible for converting a list of image viewer items to the list items for the report.
/// </summary>
public sealed class ImageViewerToItemsConverter
{
    private readonly ILogger _logger;
    ImageViewerElement _imageViewerElement;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageViewerToItemsConverter"/> class.
    /// </summary>
    public ImageViewerToItemsConverter(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Generates the for items asynchronous.
    /// </summary>
    /// <param name="report">The report.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <param name="imageViewerElement">The image viewer element.</param>
    /// <returns>Result of the task</returns>
    public async Task<bool> GenerateForItemsAsync(ReportDoc report, CancellationToken cancellationToken, ImageViewerElement imageViewerElement)
    {
        _imageViewerElement = imageViewerElement;


        ReportImageViewerItem imageViewerItem = new()
        {
            Header = imageViewerElement.Header
        };
        // A hidden element adds no entry at all, not even its header.
        if (imageViewerElement.IsVisible)
        {
            if (imageViewerElement.Items != null)
            {
                foreach (var imageviewerItem in imageViewerElement.Items)
                {

                    if (imageviewerItem is DocumentItem documentItem)
                    {
                        // Only the name is recorded; the document's content is never read here.
                        imageViewerItem.Documents.Add(documentItem.PickedFile.FileName);
                        continue;
                    }

                    if (imageviewerItem is MediaItem mediaItem)
                    {
                        // The try wraps each media item on its own, so one failed read does not
                        // stop the loop; document items are outside it.
                        try
                        {
                            byte[] bytes = null;
                            string data = null;
                            using MemoryStream stream = new();
                            using Stream source = await mediaItem.PickedFile.ReadAsync();
                            await source.CopyToAsync(stream);

                            bytes = stream.ToArray();

                            if (bytes != null)
                            {
                                // Base64 grows the data by about a third, e.g. 3 bytes become 4
                                // characters.
                                data = Convert.ToBase64String(bytes);
                            }

                            // Every image of one element gets the same Size, taken from the
                            // element's Height.
                            ReportImage image = new()
                            {
                                Name = imageviewerItem.FileName,
                                Data = data,
                                Size = imageViewerElement.Height
                            };
                            // The image is added only after the whole read succeeded, so a failed
                            // item leaves no partial entry.
                            imageViewerItem.Media.Add(image);
                        }
                        catch (Exception e)
                        {
                            _logger.HandleException(ExceptionType.Operational, e);
                        }
                    }
                }
            }
            // Added even when Items is null or empty, giving an entry with just the header.
            report.Items.Add(imageViewerItem);
        }
        return true;
    }
}
