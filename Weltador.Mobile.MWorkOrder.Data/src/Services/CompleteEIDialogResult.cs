/*
 * Plain data holder that pairs an ExecutionInstanceTransition, a RemovePoolKeepTask flag and an
 * ActionType of Close or Dismiss, with no logic.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public class CompleteEIDialogResult
    {
        public enum ActionType
        {
            Close, Dismiss
        }

        public ExecutionInstanceTransition Transition { get; set; }
        public bool RemovePoolKeepTask { get; set; }
        public ActionType Action { get; set; }
    }
}
