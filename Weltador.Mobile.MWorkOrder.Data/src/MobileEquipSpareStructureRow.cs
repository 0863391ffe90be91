using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// The unique index spans five columns, so a component spare may appear under the same main
   /// spare more than once only with a different SpareSeq.
   /// </summary>
   [Table( )]
   [Index( Name = "ix_mobile_equip_spare_structure", Unique = true, Columns = "ComponentSpareContract, ComponentSpareId, SpareContract, SpareId, SpareSeq" )]
   public class MobileEquipSpareStructureRow : RowBase
   {
      private string _allowDetachedWoMatSite;
      private string _componentSpareContract;
      private string _componentSpareId;
      private string _hasStructure;
      private string _spareContract;
      private string _spareId;
      /// <summary>
      /// SpareSeq is a non-nullable double and is part of the key, so an unset sequence reads as 0
      /// and takes part in uniqueness as 0.
      /// </summary>
      private double _spareSeq;

      public MobileEquipSpareStructureRow()
      {
      }
      /// <summary>
      /// This column has no Mandatory flag and no key role, so rows may carry a null here.
      /// </summary>
      [Column( Storage = "_allowDetachedWoMatSite" )]
      public string AllowDetachedWoMatSite
      {
         get { return _allowDetachedWoMatSite; }
         set
         {
            if (_allowDetachedWoMatSite != value)
               SetProperty( ref _allowDetachedWoMatSite, value, "AllowDetachedWoMatSite" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(5)
      /// Description: Contract
      /// 
      /// Indefinite Article: a
      /// 
      /// Infobar Reference: Site
      /// 
      /// Key: Yes
      /// 
      /// Lookup Reference: ContractSelector
      /// </summary>
      [Column( Storage = "_componentSpareContract", Mandatory = true )]
      public string ComponentSpareContract
      {
         get { return _componentSpareContract; }
         set
         {
            if (_componentSpareContract != value)
               SetProperty( ref _componentSpareContract, value, "ComponentSpareContract" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(30)
      /// Description: Spare
      /// 
      /// Infobar Reference: Part
      /// 
      /// Key: Yes
      /// 
      /// Lookup Reference: Part
      /// </summary>
      [Column( Storage = "_componentSpareId", Mandatory = true )]
      public string ComponentSpareId
      {
         get { return _componentSpareId; }
         set
         {
            if (_componentSpareId != value)
               SetProperty( ref _componentSpareId, value, "ComponentSpareId" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(60)
      /// Description: Has Structure
      /// 
      /// Infobar Reference: Structure
      /// </summary>
      [Column( Storage = "_hasStructure" )]
      public string HasStructure
      {
         get { return _hasStructure; }
         set
         {
            if (_hasStructure != value)
               SetProperty( ref _hasStructure, value, "HasStructure" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(5)
      /// Description: Main Contract
      /// 
      /// Indefinite Article: a
      /// 
      /// Infobar Reference: Site
      /// 
      /// Key: Yes
      /// 
      /// Lookup Reference: ContractSelector
      /// </summary>
      [Column( Storage = "_spareContract", Mandatory = true )]
      public string SpareContract
      {
         get { return _spareContract; }
         set
         {
            if (_spareContract != value)
               SetProperty( ref _spareContract, value, "SpareContract" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(30)
      /// Description: Main Part
      /// 
      /// Indefinite Article: the
      /// 
      /// Infobar Reference: Part
      /// 
      /// Key: Yes
      /// 
      /// Lookup Reference: Part
      /// </summary>
      [Column( Storage = "_spareId", Mandatory = true )]
      public string SpareId
      {
         get { return _spareId; }
         set
         {
            if (_spareId != value)
               SetProperty( ref _spareId, value, "SpareId" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// Description: Spare Sequence No
      /// 
      /// Key: Yes
      /// </summary>
      [Column( Storage = "_spareSeq" )]
      public double SpareSeq
      {
         get { return _spareSeq; }
         set
         {
            // A double compared with != treats NaN as never equal to itself, so assigning NaN
            // raises a notice on every set.
            if (_spareSeq != value)
               SetProperty( ref _spareSeq, value, "SpareSeq" );
         }
      }
   }
}
