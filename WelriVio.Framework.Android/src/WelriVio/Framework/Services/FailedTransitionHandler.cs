/*
 * Resolves a failed transition by passing it, together with the activity service and the current
 * meta model, to the transition editor dialog, and returns that dialog's task unchanged.
 */
using System.Threading.Tasks;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Metadata;
using WelriVio.UI.Services;

namespace WelriVio.Framework.Services
{
    public class FailedTransitionHandler : IFailedTransitionHandler
    {
        private readonly IActivityService _activityService;
        private readonly IMetadata _metaData;

        public FailedTransitionHandler(IActivityService activityService, IMetadata metaData)
        {
            _activityService = activityService;
            _metaData = metaData;
        }

        /// <summary>
        /// The meta model is read from the metadata on each call, not when the handler is built.
        /// </summary>
        public Task<bool> HandleFailedTransition(TransitionData transition)
        {
            return TransitionEditorDialog.HandleFailedTransition(_activityService, transition, _metaData.MetaModel);
        }
    }
}
