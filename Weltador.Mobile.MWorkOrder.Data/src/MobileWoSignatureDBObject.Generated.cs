using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// Class used to represent a row in a <see cref="MobileWoSignatureRow"/>
   /// </summary>
   [WelriVio.Data.Table]
   [WelriVio.Data.Index( Name = "ix_mobile_wo_signature", Columns = "MobSignatureLineNo, WoNo", Unique = true )]
   public class MobileWoSignatureRow: WelriVio.Data.RowBase, IWorkOrderChild
   {
      /// <summary>
      /// Stores data for property <see cref="Created"/>
      /// </summary>
      private DateTime? _created;
      /// <summary>
      /// Gets or sets the value of Created
      /// </summary>
      [WelriVio.Data.Column( Storage = "_created" )]
      public DateTime? Created
      {
         get { return _created; }
         // A new row has no creation time until the caller assigns one. Nothing in this class
         // fills it in.
         set { if( _created != value ) SetProperty<DateTime?>( ref _created, value, "Created" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="CreatedBy"/>
      /// </summary>
      private string _createdBy;
      /// <summary>
      /// Gets or sets the value of Created By
      /// </summary>
      [WelriVio.Data.Column( Storage = "_createdBy" )]
      public string CreatedBy
      {
         get { return _createdBy; }
         set { if( _createdBy != value ) SetProperty<string>( ref _createdBy, value, "CreatedBy" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="MobSignature"/>
      /// </summary>
      private byte[] _mobSignature;
      /// <summary>
      /// Gets or sets the value of Mob Signature
      /// </summary>
      [WelriVio.Data.Column( Storage = "_mobSignature" )]
      public byte[] MobSignature
      {
         get { return _mobSignature; }
         // Arrays compare by reference, so assigning a new array with the same bytes still reaches
         // SetProperty. Changing bytes inside the stored array does not go through the setter at
         // all.
         set { if( _mobSignature != value ) SetProperty<byte[]>( ref _mobSignature, value, "MobSignature" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="MobSignatureLineNo"/>
      /// </summary>
      private long _mobSignatureLineNo;
      /// <summary>
      /// Gets or sets the value of Mob Signature Line No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_mobSignatureLineNo" )]
      public long MobSignatureLineNo
      {
         get { return _mobSignatureLineNo; }
         // MobSignatureLineNo and WoNo form the unique index ix_mobile_wo_signature. It starts at
         // 0, so several new signatures on one work order need distinct line numbers before they
         // are stored.
         set { if( _mobSignatureLineNo != value ) SetProperty<long>( ref _mobSignatureLineNo, value, "MobSignatureLineNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="MobSignatureType"/>
      /// </summary>
      private MobileSignatureType? _mobSignatureType;
      /// <summary>
      /// Gets or sets the value of Mob Signature Type
      /// </summary>
      [WelriVio.Data.Column( Storage = "_mobSignatureType" )]
      public MobileSignatureType? MobSignatureType
      {
         get { return _mobSignatureType; }
         // Going from null to the enum member whose underlying value is 0 counts as a change,
         // because the nullable's has-value flag differs.
         set { if( _mobSignatureType != value ) SetProperty<MobileSignatureType?>( ref _mobSignatureType, value, "MobSignatureType" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="MobSignedBy"/>
      /// </summary>
      private string _mobSignedBy;
      /// <summary>
      /// Gets or sets the value of Mob Signed By
      /// </summary>
      [WelriVio.Data.Column( Storage = "_mobSignedBy" )]
      public string MobSignedBy
      {
         get { return _mobSignedBy; }
         set { if( _mobSignedBy != value ) SetProperty<string>( ref _mobSignedBy, value, "MobSignedBy" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="RegTime"/>
      /// </summary>
      private DateTime? _regTime;
      /// <summary>
      /// Gets or sets the value of Reg Time
      /// </summary>
      [WelriVio.Data.Column( Storage = "_regTime" )]
      public DateTime? RegTime
      {
         get { return _regTime; }
         set { if( _regTime != value ) SetProperty<DateTime?>( ref _regTime, value, "RegTime" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="WoNo"/>
      /// </summary>
      private long _woNo;
      /// <summary>
      /// Gets or sets the value of Wo No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_woNo" )]
      public long WoNo
      {
         get { return _woNo; }
         // WoNo ties the signature to its work order and is part of the unique index. Moving a
         // signature to another work order can collide with a line number already used there.
         set { if( _woNo != value ) SetProperty<long>( ref _woNo, value, "WoNo" ); }
      }
   }
}
