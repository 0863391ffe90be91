/*
 * Turns a navigation parameter into a page in two steps: the first CreatePage reduces the
 * parameter to a PageClassification, and the second resolves the page type for that classification
 * from the resolver. Metadata page parameters classify themselves against the metadata, attachment
 * parameters are classified by their page name, and any other parameter stays None and so yields
 * the standard record page. Both methods log exceptions through the logger and return null instead
 * of throwing.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Framework.UI.DynamicAssistants;
using WelriVio.Framework.UI.Trees;
using WelriVio.Metadata;
using WelriVio.Utility;
using WelriVio.UI.Navigation;
using System;

namespace WelriVio.Framework.UI.Pages
{
    /// <summary>
    /// Maps navigation details to a page classification, then resolves the matching page type from
    /// the container.
    /// </summary>
    public sealed class PageCreator : IPageCreator
    {
        private readonly IResolver _resolver;
        private readonly IMetadata _metadata;
        private readonly ILogger _logger;
        #region Init
        public PageCreator(IResolver resolver, IMetadata metadata, ILogger logger)
        {
            _resolver = resolver;
            _metadata = metadata;
            _logger = logger;
        }
        #endregion

        /// <summary>
        /// Returns null, after logging, if classifying or resolving throws.
        /// </summary>
        public PageBase CreatePage(NavigationParameter navParam)
        {
            try
            {
                // None is kept for parameter types not matched below and for attachment page names
                // not listed, so those reach the ElementPage fallback.
                var classification = PageClassification.None;

                if (navParam is MetadataPageNavParam metadataNavParam)
                    classification = metadataNavParam.GetPageClassification(_metadata);
                else if (navParam is AttachmentNavParam attNavParam)
                {
                    
                    // Names are compared with ==, which is exact and case-sensitive; both list
                    // names, with and without revision, map to DocumentList, so
                    // "DocumentListNoRevisionPage" resolves to DocumentListPage.
                    if (attNavParam.Page == "MediaListPage")
                        classification = PageClassification.MediaList;
                    else if (attNavParam.Page == "DocumentListPage" || attNavParam.Page == "DocumentListNoRevisionPage")
                        classification = PageClassification.DocumentList;
                    else if (attNavParam.Page == "MediaDetailPage")
                        classification = PageClassification.MediaDetail;
                    else if (attNavParam.Page == "DocumentDetailPage")
                        classification = PageClassification.DocumentDetail;
                }

                // The overload has its own try/catch, so a resolver failure is logged once there
                // and its null result passes straight back through here.
                return CreatePage(classification);
            }
            catch (Exception e)
            {
                // This catch covers failures in classification, such as GetPageClassification
                // throwing while reading the metadata.
                _logger.HandleException(ExceptionType.Unknown, e);
                return null;
            }
        }

        /// <summary>
        /// Returns null, after logging, if resolving throws, so callers must check the result.
        /// </summary>
        public PageBase CreatePage(PageClassification classification)
        {
            try
            {
                // Each classification maps to exactly one page type, so the order of these checks
                // does not change the result.
                if (classification == PageClassification.Assistant)
                    return _resolver.Resolve<AssistantPage>();
                else if (classification == PageClassification.DynamicAssistant)
                    return _resolver.Resolve<DynamicAssistantPage>();
                else if (classification == PageClassification.Tree)
                    return _resolver.Resolve<TreePage>();
                else if (classification == PageClassification.Workflow)
                    return _resolver.Resolve<WorkflowPage>();
                else if (classification == PageClassification.MediaDetail)
                    return _resolver.Resolve<MediaDetailPage>();
                else if (classification == PageClassification.MediaList)
                    return _resolver.Resolve<MediaListPage>();
                else if (classification == PageClassification.DocumentDetail)
                    return _resolver.Resolve<DocumentDetailPage>();
                else if (classification == PageClassification.DocumentList)
                    return _resolver.Resolve<DocumentListPage>();

                // Unknown and any unlisted classification fall through to the standard record
                // page.
                return _resolver.Resolve<ElementPage>();
            }
            catch (Exception e)
            {
                _logger.HandleException(ExceptionType.Unknown, e);
                return null;
            }
        }
    }
}
