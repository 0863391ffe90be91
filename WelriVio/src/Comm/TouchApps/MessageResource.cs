/*
 * Describes the SignAndFetch message exchange. Its data-contract members carry a row limit, the
 * ids of messages already received, optional details of one message and its transaction, and a
 * nested MobileContext with device and app. Members marked EmitDefaultValue = false are left out
 * when null. Compression is always requested. MobileContext serves only as a nested serialized
 * object, and reading its ResourceName throws.
 */
namespace WelriVio.Comm.TouchApps
{
   using System;
   using Weltador.Cloud.Client.Entities;
   using Weltador.Cloud.Client.Interfaces;
   using System.Runtime.Serialization;

   [DataContract]
   public class MessageResource : AppResource, ICanUseCompression
   {
      [DataMember]
      public int MaxRows { get; set; }

      [DataMember]
      public long[] ReceivedMessageIds { get; set; }

      [DataMember(EmitDefaultValue = false)]
      public long? MessageId { get; set; }

      [DataMember(EmitDefaultValue = false)]
      public string TransactionType { get; set; }

      [DataMember(EmitDefaultValue = false)]
      public long? TransactionId { get; set; }

      [DataMember(EmitDefaultValue = false)]
      public long? RelatedMessageId { get; set; }

      [DataMember(EmitDefaultValue = false)]
      public string MessageText { get; set; }

      [DataMember(EmitDefaultValue = false)]
      public string MessageData { get; set; }

      [DataMember(Name = "MobileContext")]
      public MobileContext MobileContext { get; set; }

      public override string ResourceName
      {
         get
         {
            return "MobileClientRuntime.svc/SignAndFetch";
         }
      }

      public bool ShouldUseCompression()
      {
         return UseMessageCompression;
      }

      /// <summary>
      /// Being a constant, this makes ShouldUseCompression return true for every instance.
      /// </summary>
      const bool UseMessageCompression = true;
   }

   public class MobileContext : AppResource
   {
      [DataMember]
      public string DeviceId { get; set; }

      [DataMember]
      public string AppName { get; set; }

      public override string ResourceName
      {
         get
         {
            // Any read of ResourceName throws NotSupportedException.
            throw new NotSupportedException();
         }
      }
   }
}
