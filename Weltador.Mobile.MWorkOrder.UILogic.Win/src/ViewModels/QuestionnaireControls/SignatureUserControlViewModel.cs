/*
 * Holds a questionnaire signature as image bytes and moves it between the view and the question's
 * answer. Load takes the first picture of the existing answer, using its in-memory ImageData or
 * else reading its saved picture file through the picture handler. TryAcceptAnswer turns the bytes
 * into a fixed "Signature" answer plus one attached file. Every change to Signature outside Load
 * is published as a QuestionChangedEvent, so clearing through ClearCommand or Clear also raises
 * it.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.Core.Surveys;
    using Weltador.Mobile.MWorkOrder.Events.Events;
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
    using WelriVio.UI;
    using Prism.Events;
    using Windows.Storage.Streams;
    using Windows.UI.Popups;
    using Windows.UI.Xaml;

    /// <summary>
    /// The Signature control view model.
    /// </summary>
    public class SignatureUserControlViewModel : QuestionUserControlViewModel, ISignatureUserControlViewModel
    {
        #region Fields

        /// <summary>
        /// Used only by the Signature setter, to announce changes that happen outside Load.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IPictureHandler _pictureHandler;
        /// <summary>
        /// Set for the length of Load so that the Signature assignments it makes are not published
        /// as changes.
        /// </summary>
        private bool _loading;
        private byte[] _signature;
        private Visibility _isCancelVisible;

        #endregion

        #region Constructors

        /// <summary>
        /// ClearCommand goes through OnClearClicked, which nulls the signature through the setter
        /// rather than the field, so a clear still publishes a change.
        /// </summary>
        public SignatureUserControlViewModel(IEventAggregator eventAggregator, IPictureHandler pictureHandler)
        {
            this._eventAggregator = eventAggregator;
            this._pictureHandler = pictureHandler;
            this.ClearCommand = Command.FromMethod(this.OnClearClicked);
        }

        #endregion

        #region Properties

        public ICommand ClearCommand { get; set; }

        public byte[] Signature
        {
            get
            {
                return this._signature;
            }

            set
            {
                // Arrays are compared by reference, so a new array with the same bytes still
                // counts as a change and is published.
                if (this._signature != value)
                {
                    this.SetProperty(ref this._signature, value);

                    if (!this._loading)
                    {
                        this._eventAggregator.GetEvent<QuestionChangedEvent>().Publish(new QuestionChangedEventArgs("signature"));
                    }
                }
            }
        }

        #endregion

        private void OnClearClicked()
        {
            this.Signature = null;
        }

        /// <summary>
        /// A null answer clears the signature. Otherwise only the first PicData is used, and an
        /// answer with no picture data leaves Signature as it was.
        /// </summary>
        public override bool Load()
        {
            this._loading = true;
            if (this.QuestionItem.Answer == null)
            {
                this.Signature = null;
                this._loading = false;
                return true;
            }

            AnswerData answer = this.QuestionItem.Answer;
            if (answer != null && answer.PictureData != null)
            {
                PicData picData = answer.PictureData.FirstOrDefault();
                if (picData != null)
                {
                    this.LoadSelectedSignature(picData);
                }
            }

            this._loading = false;
            return true;
        }

        /// <summary>
        /// In-memory ImageData wins over a saved picture row. On the file path the signature is
        /// nulled first, stays null if the file does not exist, and any exception while reading
        /// also leaves it null.
        /// </summary>
        private async void LoadSelectedSignature(PicData row)
        {
            if (row == null)
            {
                this.Signature = null;
            }
            else if (row.ImageData != null)
            {
                this.Signature = row.ImageData;
            }
            else if (row.SavedPictureRow != null)
            {
                this.Signature = null;
                try
                {
                    var localFile = await this._pictureHandler.GetLocalFileForPictureAsync(row.SavedPictureRow);
                    if (await localFile.ExistsAsync())
                    {
                        using (Stream stream = await localFile.OpenStreamAsync(WelriVio.Utility.LocalFileMode.Open, WelriVio.Utility.LocalFileAccess.Read))
                        {
                            var reader = new DataReader(stream.AsInputStream());
                            // The reader has to buffer the whole stream before ReadBytes can copy
                            // it into the array, which is sized to the stream length.
                            await reader.LoadAsync((uint)stream.Length);
                            byte[] signatureBytes = new byte[stream.Length];
                            reader.ReadBytes(signatureBytes);
                            this.Signature = signatureBytes;
                        }
                    }
                }
                catch (Exception)
                {
                    this.Signature = null;
                }
            }
            else
            {
                this.Signature = null;
            }
        }

        /// <summary>
        /// Splits on backslashes, and only falls back to forward slashes when no backslash was
        /// found. For example, "a\b\c.jpg" gives "c.jpg", "a/b/c.png" gives "c.png", "a\b/c" gives
        /// "b/c", and a null or empty path gives null.
        /// </summary>
        public string GetFileName(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                string[] fileNameSplit = filePath.Split('\\');
                if (fileNameSplit != null && fileNameSplit.Any())
                {
                    if (fileNameSplit.Length == 1 && fileNameSplit[0].Contains("/"))
                    {
                        fileNameSplit = fileNameSplit[0].Split('/');
                    }

                    return fileNameSplit[fileNameSplit.Length - 1];
                }
            }

            return null;
        }

        /// <summary>
        /// The skipped argument plays no part here. When bytes exist, the answer text is always
        /// "Signature" and the bytes go into a new Files dictionary that replaces any earlier one.
        /// </summary>
        public override async Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true)
        {
            bool returnValue = false;
            if (this.Signature != null)
            {
                this.QuestionItem.Answer = new AnswerData { Answer = "Signature" };
            }
            else
            {
                this.QuestionItem.Answer = null;
            }

            if (this.QuestionItem.Answer != null)
            {
                this.QuestionItem.Files = new Dictionary<string, byte[]>();
                // The name is "N", then the local time as yyyyMMddHHmmss, then ".jpg", so it
                // changes once per second.
                this.QuestionItem.Files.Add(string.Format("N{0}.jpg", DateTime.Now.ToString("yyyyMMddHHmmss")), this.Signature);
            }

            bool notEmpty = this.QuestionItem.Answer != null && !string.IsNullOrEmpty(this.QuestionItem.Answer.Answer);

            // An optional question passes even without a signature. A required one passes only
            // when a signature is present.
            returnValue = this.QuestionItem.Question.IsOptional || notEmpty;
            if (!returnValue && prompt)
            {
                await this.ShowDialog(Resources.YouMustEnterAnSignatureInTheSpaceProvided);
            }

            return returnValue;
        }

        private async Task<bool> ShowDialog(string warning)
        {
            var returnValue = true;
            await new MessageDialog(warning, string.Empty).ShowAsync();
            return returnValue;
        }

        public Visibility IsCancelVisible
        {
            get
            {
                return this._isCancelVisible;
            }

            set
            {
                if (this._isCancelVisible != value)
                {
                    this.SetProperty(ref this._isCancelVisible, value);
                }
            }
        }

        /// <summary>
        /// Goes through the setter, so a clear made outside Load is published like a user edit.
        /// </summary>
        public override bool Clear()
        {
            this.Signature = null;
            return true;
        }
    }
}
