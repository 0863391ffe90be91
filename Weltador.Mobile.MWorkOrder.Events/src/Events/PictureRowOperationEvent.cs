/*
 * Publishes the transfer stage of one or more picture files. The files are named by file name or
 * client id, either alone or paired with a work order number. Each constructor fills only one of
 * the two id collections, so the other stays null and subscribers must read the one that matches.
 */
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class PictureRowOperationEvent : PubSubEvent<PictureRowOperationEventArgs>
    {
        
    }

    public class PictureRowOperationEventArgs : EventArgs
    {
        public enum Operation
        {
            Uploading,
            Uploaded,
            Downloading,
            Downloaded
        }

        /// <summary>
        /// Says how to read the strings in FileIds, or the first item of each FileIdsWoNo tuple.
        /// </summary>
        public enum IdType
        {
            FileName,
            ClientId,
            Unknown,
        }

        public long WoNo { get; private set; }

        public PictureRowOperationEventArgs.Operation CurrentOperation { get; private set; }

        public PictureRowOperationEventArgs.IdType FileIdType { get; private set; }
        public IEnumerable<string> FileIds { get; private set; }
        /// <summary>
        /// Each tuple pairs a file id with its work order number.
        /// </summary>
        public IEnumerable<Tuple<string, long>> FileIdsWoNo { get; private set; }

        public PictureRowOperationEventArgs(PictureRowOperationEventArgs.Operation operation, PictureRowOperationEventArgs.IdType idType, IEnumerable<Tuple<string, long>> fileIdWoNos)
        {
            this.CurrentOperation = operation;
            this.FileIdType = idType;
            FileIdsWoNo = fileIdWoNos;
        }

        public PictureRowOperationEventArgs(PictureRowOperationEventArgs.Operation operation, PictureRowOperationEventArgs.IdType idType, IEnumerable<string> fileIds)
        {
            this.CurrentOperation = operation;
            this.FileIdType = idType;
            FileIds = fileIds;
        }


    }
    
}
