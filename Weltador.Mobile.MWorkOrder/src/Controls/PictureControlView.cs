/*
 * Builds a survey question view whose answer is one picture, chosen from the gallery or, when the
 * device allows it, taken with the camera. The constructor hands the view to the resolver, whose
 * build-up calls Initialize to store the document handler and add the buttons. Each button passes
 * its result to SetPicture, which reads the whole file into memory and sets Answer with its bytes.
 * Optional questions also get a continue button that completes them without a picture.
 */
using System.IO;
using Android.Content;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using WelriVio.Framework;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    /// <summary>
    /// Picture question: a picture taken or chosen from the gallery is the answer.
    /// </summary>
    public class PictureControlView : SurveyQuestionView
    {
        private IDocumentHandler _documentHandler;

        public PictureControlView(Context context, QuestionData questionData, AnswerData previousAnswer) : base(context, questionData, previousAnswer)
        {
            // The build-up is what calls Initialize below, so _documentHandler and the buttons
            // exist only after this line.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IDocumentHandler documentHandler)
        {
            _documentHandler = documentHandler;

            var galleryButton = new Button(Context) { Text = Localisation.Properties.Resources.SelectFromGallery };
            // Only jpg, jpeg and png files are offered, and a null result is dropped by
            // SetPicture, leaving the answer as it was.
            galleryButton.Click += async (sender, e) => SetPicture(await _documentHandler.SelectDocumentFromGalleryAsync("jpg", "jpeg", "png"));
            ContentLayout.AddView(galleryButton);

            // The camera button is added only when the handler reports that a camera can be used;
            // otherwise the gallery is the only source.
            if (_documentHandler.CanSelectDocumentFromCamera())
            {
                var cameraButton = new Button(Context) { Text = Localisation.Properties.Resources.TakePictureWithCamera };
                cameraButton.Click += async (sender, e) => SetPicture(await _documentHandler.SelectDocumentFromCameraAsync());
                ContentLayout.AddView(cameraButton);
            }

            if (Question.IsOptional)
            {
                ContinueButton.Visibility = ViewStates.Visible;
                // An answer with no picture data that is marked completed lets an optional
                // question be passed over.
                ContinueButton.Click += (sender, e) => Answer = new AnswerData { IsCompleted = true };
                ContentLayout.AddView(ContinueButton);
            }
        }

        private async void SetPicture(NativeDocumentData picture)
        {
            if (picture == null)
            {
                return;
            }

            // The document stream is copied into a memory stream so its bytes can be taken as one
            // array; both streams are disposed when the block ends.
            using (var data = await _documentHandler.ExtractDocumentDataAsync(picture))
            using (var copy = new MemoryStream())
            {
                await data.CopyToAsync(copy);
                Answer = new AnswerData
                {
                    Answer = "Picture",
                    PictureData = new[] { new PicData(picture.FileName, null) { ImageData = copy.ToArray() } },
                    IsCompleted = true
                };
            }
        }
    }
}
