/*
 * Holds one answer to a survey question. The answer's value can arrive in different shapes: the
 * Answer string, MultiChoiceSelections for choice questions, or PictureData for picture and
 * signature answers. These sit next to an optional answer date, a remark and two flags, one for
 * completion and one for whether the answer came from a default. PicData carries one picture,
 * either as a file path or as raw image bytes.
 */
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    public class AnswerData
    {
        public String Answer { get; set; } // The answer. Could be anything.

        public DateTime? DateAnswer
        {
            get; set;
        }

        public string Remark
        {
            get; set;
        }

        public bool IsCompleted
        {
            get; set;
        }


        public IEnumerable<long> MultiChoiceSelections
        {
            get; set;
        }

        // For answer type picture and signature
        public IEnumerable<PicData> PictureData
        {
            get; set;
        }

        public bool IsDefaultAnswer { get; set; }
    }

    public class PicData
    {
        public string Filepath { get; set; }

        public string Description { get; set; }

        public byte[] ImageData { get; set; }

        public MobileWorkOrderPictureRow SavedPictureRow { get; set; }

        public PicData(string filepath, string description)
        {
            Filepath = filepath;
            Description = description;
        }

        /// <summary>
        /// Wraps an already stored picture row and copies its path and description, so the picture
        /// can be shown or edited without reloading it.
        /// </summary>
        public PicData(MobileWorkOrderPictureRow pictureRow)
        {
            SavedPictureRow = pictureRow;
            Filepath = pictureRow.FilePath;
            Description = pictureRow.Description;
        }
    }
}
