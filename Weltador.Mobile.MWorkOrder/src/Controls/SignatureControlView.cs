/*
 * Builds a survey question view whose answer is a drawn signature, sent as one PNG picture named
 * signature.png. The constructor adds the drawing pad and a continue button that is always shown
 * and enabled, and that button runs ProcessAnswer. While the pad is empty, an optional question
 * completes without a picture and a required one stays unanswered.
 */
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Surveys;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    /// <summary>
    /// Signature question: the answer is the drawn signature as a PNG picture.
    /// </summary>
    public class SignatureControlView : SurveyQuestionView
    {
        private readonly SignatureField _signatureField;

        public SignatureControlView(Context context, QuestionData questionData, AnswerData previousAnswer) : base(context, questionData, previousAnswer)
        {
            // The pad fills the width and is 150 density-independent pixels tall, so at a density
            // of 2 it is 300 pixels high.
            _signatureField = new SignatureField(Context, new SignatureData())
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(150 * Resources.DisplayMetrics.Density))
            };
            ContentLayout.AddView(_signatureField);

            ContinueButton.Visibility = ViewStates.Visible;
            ContinueButton.Enabled = true;
            ContinueButton.Click += (sender, e) => ProcessAnswer();
            ContentLayout.AddView(ContinueButton);
        }

        private void ProcessAnswer()
        {
            // With nothing drawn, only an optional question completes; for a required one, the
            // click does nothing.
            if (_signatureField.SigData.Length == 0)
            {
                if (Question.IsOptional)
                {
                    Answer = new AnswerData { IsCompleted = true };
                }
                return;
            }

            using (var stream = new MemoryStream())
            {
                // Android ignores the quality argument for PNG, which is lossless, so 0 loses no
                // detail.
                _signatureField.CanvasBitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                Answer = new AnswerData
                {
                    Answer = "Signature",
                    PictureData = new[] { new PicData("signature.png", null) { ImageData = stream.ToArray() } },
                    IsCompleted = true
                };
            }
        }
    }
}
