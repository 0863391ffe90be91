/*
 * Keeps error categories and queues in static lists shared by every caller. EnqueueErrorInfo takes
 * a category and its ErrorInfo and checks the category against the registered names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.Client.Exceptions
{
    public class ErrorCategoryQueueManager
    {
        static List<string> categories = new List<string>();
        static List<ErrorQueue> queues = new List<ErrorQueue>();

        public static void EnqueueErrorInfo(string category, ErrorInfo errorInfo)
        {
            if (categories.Contains(category))
            {

            }
        }
    }

    /// <summary>
    /// Pairs one category name with its ErrorInfo as a queue entry.
    /// </summary>
    class ErrorQueueItem
    {
       internal string Catagory { get; set; }
        internal ErrorInfo ErrInfo { get; set; }
    }

    class ErrorQueue : Queue<ErrorQueueItem>
    {
       
    }
}
