/*
 * Carries the arguments for opening a metadata-driven page from one navigation step to the next,
 * and as a data contract every argument is a serialized member. Each public constructor fills a
 * different subset: a plain page with an optional filter, a page with a selector flag, or an
 * assistant with an action. FromWorkflow validates its arguments and fills the workflow variant.
 * GetPageClassification then works out the page kind from whichever variant was built.
 */
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.UI.Navigation;
using System;
using System.Runtime.Serialization;

namespace WelriVio.Framework.UI.Pages
{
   [DataContract]
   public sealed class MetadataPageNavParam : NavigationParameter
   {
      [DataMember]
      public string ProjectionName { get; private set; }
      [DataMember]
      public string Page { get; private set; }
      [DataMember]
      public PageValues Filter { get; private set; }
      [DataMember]
      public string Action { get; private set; }
      [DataMember]
      public bool OpenSelector { get; private set; }
      [DataMember]
      public PageValues ActionParameters { get; private set; }
      [DataMember]
      public string WorkflowName { get; private set; }
      [DataMember]
      public int? WorkflowStartSequence { get; private set; }

      /// <summary>
      /// Used by the object initializer in FromWorkflow, which needs a constructor that leaves Page
      /// and the action members unset.
      /// </summary>
      private MetadataPageNavParam() { }

      public MetadataPageNavParam(string projectionName, string page) :
         this(projectionName, page, null)
      { }

      public MetadataPageNavParam(string projectionName, string page, PageValues filter)
      {
         ProjectionName = projectionName;
         Page = page;
         Filter = filter;
      }

      public MetadataPageNavParam(string projectionName, string page, bool openSelector, PageValues filter)
      {
         ProjectionName = projectionName;
         Page = page;
         OpenSelector = openSelector;
         Filter = filter;
      }

      /// <summary>
      /// The assistant name is stored in Page, so callers read it back from Page. OpenSelector and
      /// Filter stay at their defaults, false and null.
      /// </summary>
      public MetadataPageNavParam(string projectionName, string assistant, string action, PageValues actionParameters)
      {
         ProjectionName = projectionName;
         Page = assistant;
         Action = action;
         ActionParameters = actionParameters;
      }

      public static MetadataPageNavParam FromWorkflow(string projectionName, string workflowName,
         int? workflowStartSequence, PageValues filter)
      {
         // The checks run in order and stop at the first missing argument. For example,
         // FromWorkflow("P", "W", null, f) throws ArgumentNullException naming
         // workflowStartSequence. Filter may be null.
         if (null == projectionName)
         {
            throw new ArgumentNullException(nameof(projectionName));
         }
         else if (null == workflowName)
         {
            throw new ArgumentNullException(nameof(workflowName));
         }
         else if (!workflowStartSequence.HasValue)
         {
            throw new ArgumentNullException(nameof(workflowStartSequence));
         }
         return new MetadataPageNavParam()
         {
            ProjectionName = projectionName,
            WorkflowName = workflowName,
            WorkflowStartSequence = workflowStartSequence.Value,
            Filter = filter
         };
      }

      public PageClassification GetPageClassification(IMetadata metadata)
      {
         PageClassification result = PageClassification.None;

         // A non-null WorkflowName decides the result without consulting metadata, even when Page
         // is set. Only otherwise is metadata asked, using ProjectionName and Page.
         if (WorkflowName != null)
         {
            result = PageClassification.Workflow;
         }
         else
         {
            result = metadata.GetPageClassification(ProjectionName, Page);
         }
         return result;
      }
   }
}
