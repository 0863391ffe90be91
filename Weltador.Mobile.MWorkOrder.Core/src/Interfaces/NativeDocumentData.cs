/*
 * Holds a document's payload with its file name; the extension and display name are derived from
 * FileName on every read, so they follow any later change to it.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using System;
using System.IO;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public class NativeDocumentData
    {
        #region  Properties

        public string FileName { get; set; }

        /// <summary>
        /// <see cref="FileName"/> extension
        /// </summary>
        public string FileExtension
        {
            get
            {
                if (string.IsNullOrEmpty(FileName))
                {
                    return null;
                }

                var extension = System.IO.Path.GetExtension(FileName);
                // For example, "photo.JPG" gives "JPG", and a name with no dot gives an empty
                // string.
                return extension != null ? extension.TrimStart('.') : null;
            }
        }

        /// <summary>
        /// Name without <see cref="FileExtension"/>
        /// </summary>
        public string DisplayName
        {
            // Unlike FileExtension, an empty FileName gives an empty string here rather than null.
            get { return FileName == null ? null : System.IO.Path.GetFileNameWithoutExtension(FileName); }
        }

        public object Data { get; set; }

        /// <summary>
        /// Content size
        /// </summary>
        public long? ContentSize { get; set; }

        #endregion
    }
}
