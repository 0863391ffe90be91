/*
 * Backs the contact step of creating a new work order: a form that shows the task's contact
 * details read-only alongside an editable address. The constructor stores the services and builds
 * the form, keeping the first address-line field so its required flag can follow the address
 * state. LoadAddressDataAsync finds the task's equipment object and picks one of that object's
 * location addresses. It copies contact details onto JtTask and assigns a new Address. Assigning
 * Address moves the update-handler registration and the change subscription from the old row to
 * the new one, and each later address edit recomputes whether line one is required. Validation
 * checks only required fields, and saving through this form throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using Resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using System.ComponentModel;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
   public class NewWoContactFormData : NewWoFormData
   {
      /// <summary>
      /// The same name goes to the base class and to the form builder, so both refer to one form.
      /// </summary>
      private const string NewWoContactFormName = "NewWorkOrderContact";

      private JtTaskRow _jtTask;
      public JtTaskRow JtTask
      {
         get { return _jtTask; }
         set { SetProperty( ref _jtTask, value ); }
      }

      private JtTaskAddressRow _address;
      public JtTaskAddressRow Address
      {
         get { return _address; }
         set
         {
            // Detach previous instance of Address
            if( _address != null )
            {
               // Unsubscribing before the swap keeps edits to a discarded row from changing the
               // required flag or clearing its LocationId, and the update handler stops tracking
               // that row.
               _address.PropertyChanged -= Address_PropertyChanged;
               _updateHandler.Detach( _address );
            }

            SetProperty( ref _address, value );

            // Attach new instance of Address, if any
            if( _address != null )
            {
               _updateHandler.Attach( _address );
               _address.PropertyChanged += Address_PropertyChanged;
            }

            // For example, a null Address makes the line not required, and a row that is not new
            // makes it required. A new row with nothing entered is not required until something is
            // entered.
            _addressLine1.IsRequired = _address != null && ( !_address.IsNew() || _address.HasAddressEntered() );
         }
      }

      /// <summary>
      /// Used only when the task has no CustomerNo, to pick the company address whose Identity
      /// equals this value.
      /// </summary>
      public string WoCompany { get; internal set; }

      readonly IDataHandler _dataHandler;
      readonly IUiController _uiController;
      readonly IAppLookupService _lookupController;
      readonly IUpdateHandler _updateHandler;
      /// <summary>
      /// Assigned only in OnSetupForm. The Address setter and Address_PropertyChanged both
      /// dereference it, so Address must not be set before the form is built.
      /// </summary>
      private Field _addressLine1;

      public NewWoContactFormData( IRoamingProfile roamingProfile, IUiController uiController, IAppLookupService lookupController,
                                   IDataHandler dataHandler, IUpdateHandler updateHandler )
         : base( NewWoContactFormName, roamingProfile, Resources.Contact )
      {
         _dataHandler = dataHandler;
         _lookupController = lookupController;
         _uiController = uiController;
         _updateHandler = updateHandler;

         SetupForm();
      }

      protected override Form OnSetupForm()
      {
         var formBuilder = _uiController.CreateFormBuilder<NewWoContactFormData>( this, NewWoContactFormName );
         formBuilder.AddRowReadOnlyFields( _ => _.JtTask );
         formBuilder.AddRowFields( _ => _.Address );

         // CustomerNo is locked here, even though the layout below places only Contact and
         // ContactPhoneNo from JtTask.
         formBuilder.SetFieldEditability( formBuilder.Path( _ => _.JtTask.Contact ), FieldEditability.Never );
         formBuilder.SetFieldEditability( formBuilder.Path( _ => _.JtTask.ContactPhoneNo ), FieldEditability.Never );
         formBuilder.SetFieldEditability( formBuilder.Path( _ => _.JtTask.CustomerNo ), FieldEditability.Never );

         // Kept so that IsRequired can be switched later as the address changes.
         _addressLine1 = formBuilder.GetField( formBuilder.Path( _ => _.Address.Address1 ) );

         // Each inner array is one layout row: contact and phone share the first row, and every
         // address field gets a row of its own.
         formBuilder.SetLayout( new[]
                                {
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.JtTask.Contact ), formBuilder.Path( _ => _.JtTask.ContactPhoneNo )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.Address1 )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.Address2 )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.Address3 )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.Address4 )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.Address5 )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.Address6 )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.ZipCode )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.City )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.State )
                                    },
                                    new[]
                                    {
                                       formBuilder.Path( _ => _.Address.County )
                                    },
                                } );

         return formBuilder.Form;
      }

      /// <summary>
      /// Populate the contact details and address of JtTask from the addresses of the associated object:
      ///   the customer's address when the task has a customer, otherwise the company's address,
      ///   otherwise any primary visit address of a customer or the company
      /// </summary>
      public async Task LoadAddressDataAsync( JtTaskRow parentTask )
      {
         // if there is no valid task to work with then don't continue
         if( JtTask == null || JtTask.ActualObjConnRowkey == null )
         {
            return;
         }

         // Without the connected equipment object there is no LocationId to read addresses from,
         // so the method stops and leaves JtTask and Address as they were.
         EquipmentObjectRow equipmentObject = await _dataHandler.GetEquipmentObjectFromRowKeyAsync( JtTask.ActualObjConnRowkey );
         if( equipmentObject == null )
         {
            return;
         }

         // The order of choice, when CustomerNo is set, is the customer entry whose Identity
         // equals CustomerNo. Failing that, it is the first customer entry whose VisitAddress and
         // PrimaryAddress are both exactly "TRUE", then the same for a company entry. When
         // CustomerNo is absent, the first try matches the company entry equal to WoCompany.
         IEnumerable<LocationPartyAddressRow> equipmentObjectAddresses = await _dataHandler.GetEquipmentObjectAddressesAsync( equipmentObject.LocationId );
         LocationPartyAddressRow bestAddress = null;

         //
         // find the best address from the list
         //
         if( JtTask.CustomerNo != null )
         {
            //
            // Find matching customer and use their address
            //
            bestAddress = equipmentObjectAddresses.FirstOrDefault( x => x.PartyType == LocationPartyType.Customer && x.Identity == JtTask.CustomerNo );
         }
         else
         {
            // try to pull the address of the work order company
            bestAddress = equipmentObjectAddresses.FirstOrDefault( x => x.PartyType == LocationPartyType.Company && x.Identity == WoCompany );
         }

         //Try to fetch any visit address, if none of the above are providing a valid address
         if( bestAddress == null )
         {
            // select any customer primary visiting address, otherwise any company primary visiting address
            bestAddress = equipmentObjectAddresses.FirstOrDefault( x => x.PartyType == LocationPartyType.Customer && x.VisitAddress == "TRUE" && x.PrimaryAddress == "TRUE" ) ??
                          equipmentObjectAddresses.FirstOrDefault( x => x.PartyType == LocationPartyType.Company && x.VisitAddress == "TRUE" && x.PrimaryAddress == "TRUE" );
         }

         // If no entry qualifies, nothing on JtTask is changed and Address keeps its current
         // value.
         if( bestAddress != null )
         {
            // prefer the values of the parent task, if any
            JtTask.Contact = parentTask?.Contact ?? bestAddress.Contact;
            JtTask.ContactPhoneNo = parentTask?.ContactPhoneNo ?? bestAddress.PhoneNo;
            // These `?? null` fallbacks clear Email, DeliveryAddress and AuthorizeCode when there
            // is no parent task. Contact and phone instead fall back to the chosen address, so a
            // null parentTask gives Contact = bestAddress.Contact and Email = null.
            JtTask.Email = parentTask?.Email ?? null;
            JtTask.DeliveryAddress = parentTask?.DeliveryAddress ?? null;
            JtTask.AuthorizeCode = parentTask?.AuthorizeCode ?? null;

            // Create a new JtTaskAddressRow from the equipment object address data
            Address = bestAddress.ToJtTaskAddress( JtTask.TaskSeq, bestAddress.LocationId );
         }
      }

      private void Address_PropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         // Applies the same rule as the Address setter again after every property change on the
         // attached row.
         _addressLine1.IsRequired = Address != null && ( !Address.IsNew() || Address.HasAddressEntered() );

         // Do not connect the address with the equipmentobject when it is a new service appointment
         Address.LocationId = null;
      }

      protected override bool OnValidate()
      {
         // Earlier messages are cleared first, so only the results of this run remain on the form.
         Form.ClearValidation();

         var valid = true;
         // Address line one counts here only while the rule in the Address setter has marked it
         // required.
         if( !Form.ValidateRequiredFields() )
            valid = false;

         return valid;
      }

      protected override void OnSaveChanges()
      {
         // Always throws, so callers must not send saving through this form.
         throw new InvalidOperationException();
      }
   }
}
