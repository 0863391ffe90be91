/*
 * Describes the LoadNavigator call for one app and scope. Both values are inserted, quoted, into
 * the function-call URL. The response's "@odata.context" and "value" members map onto Context and
 * Value through their data-contract names.
 */
namespace WelriVio.Comm.TouchApps
{
   using Weltador.Cloud.Client.Entities;
   using Weltador.Cloud.Client.Interfaces;
   using WelriVio.AppData.Messages;
   using WelriVio.Metadata;
   using WelriVio.Utility;
   using Newtonsoft.Json.Linq;
   using System.Runtime.Serialization;

   [DataContract]
   public class LoadNavigatorResource : BaseResource
   {
      public override string ResourceName
      {
         get
         {
            // Example: AppName "A" and ScopeId "1" give
            // MobileClientRuntime.svc/LoadNavigator(AppName='A',ScopeId='1'); the values are
            // inserted as they stand.
            return "MobileClientRuntime.svc/LoadNavigator(AppName='" + AppName + "',ScopeId='" + ScopeId + "')";
         }
      }

      public override bool SingleResponse
      {
         get
         {
            return true;
         }
      }

      public string AppName { get; set; }
      public string ScopeId { get; set; }
      [DataMember(Name = "@odata.context")]
      public string Context { get; set; }

      [DataMember(Name = "value")]
      public string Value { get; set; }

      protected virtual string ResourceSection { get; } = "system";


   }
}
