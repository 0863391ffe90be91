/*
 * Creates or edits a purchase request line for a work task. Both load paths fetch the task by its
 * work order sequence and end in InitializePurchaseRequest. That method forgets pending changes,
 * sets the edit state from the row (read-only, insert or update), attaches the row to the update
 * handler and watches it for changes. Validation adds a positive-quantity rule to the base checks.
 * Saving numbers a new line before submitting, and cancelling reloads from the work task kept in
 * _wt.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    /// <summary>
    /// FormData class for a purchase request line of a work task: a new line is numbered when it
    /// is first saved.
    /// </summary>
    public class PurchaseRequestFormData : FormData
    {
        private const string PurchaseRequestFormName = "TaskPurchaseRequest";

        private readonly IDataHandler _data;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUiController _uiController;

        private MobilePurchReqLineRow _purchReqLine;
        private DoubleField _qtyField;
        /// <summary>
        /// The task last loaded. Save and cancel read its TaskSeq and MobileWorkOrderSeq, so a load
        /// must run first.
        /// </summary>
        private WorkTask _wt;

        /// <summary>
        /// The purchase request line shown
        /// </summary>
        public MobilePurchReqLineRow PurchReqLine
        {
            get { return _purchReqLine; }
            private set
            {
                if (_purchReqLine != value)
                {
                    _purchReqLine = value;
                    OnPropertyChanged(() => PurchReqLine);
                }
            }
        }

        public PurchaseRequestFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController)
        {
            _data = data;
            _updateHandler = updateHandler;
            _uiController = uiController;
            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder(this, PurchaseRequestFormName);

            builder.AddRowFields(x => x.PurchReqLine);

            builder.GetField(builder.Path(x => x.PurchReqLine.PartNo)).IsRequired = true;
            // The quantity is the row's OriginalQty, shown under the common quantity label; the
            // cast expects a DoubleField.
            _qtyField = (DoubleField)builder.GetField(builder.Path(x => x.PurchReqLine.OriginalQty));
            _qtyField.Name = Resources.Quantity;
            _qtyField.IsRequired = true;

            builder.SetLayout(new[] {
                new[] { builder.Path(x => x.PurchReqLine.PartNo) },
                new[] { builder.Path(x => x.PurchReqLine.PartDescription) },
                new[] { _qtyField.Id },
                new[] { builder.Path(x => x.PurchReqLine.WantedReceiptDate) },
                new[] { builder.Path(x => x.PurchReqLine.ConditionCode) }});

            return builder.Form;
        }

        public async Task LoadNewPurchaseRequestAsync(long mobileWorkOrderSeq)
        {
            // The task lookup result is passed straight on, and a null task gives the read-only
            // form.
            LoadNewPurchaseRequest(await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq));
        }

        public async Task LoadExistingPurchaseRequestAsync(long mobileWorkOrderSeq, string lineNo, string releaseNo, string requisitionNo)
        {
            _wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            // With no task the line lookup is skipped. No task or no matching line falls back to a
            // new line.
            var purchaseRequest = _wt == null ? null : await _data.GetMobilePurchaseRequestAsync(_wt.TaskSeq, lineNo, releaseNo, requisitionNo);
            if (purchaseRequest == null)
            {
                LoadNewPurchaseRequest(_wt);
            }
            else
            {
                // An existing line loads in update mode whatever the task's work state.
                InitializePurchaseRequest(purchaseRequest.PurchaseRequestLine);
            }
        }

        private void LoadNewPurchaseRequest(WorkTask wt)
        {
            _wt = wt;
            // A missing work task, or one already reported in AIWE, gets no line, which leaves the
            // form read-only.
            if (wt == null || wt.WorkState == ExecutionInstanceWorkState.Reporting)
            {
                InitializePurchaseRequest(null);
                return;
            }

            // The new line copies the task's sequence, work order and site, and sets the wanted
            // receipt date to the current local time; part and quantity are left for the user.
            InitializePurchaseRequest(new MobilePurchReqLineRow
            {
                TaskSeq = wt.TaskSeq,
                WoNo = wt.WoNo,
                Contract = wt.JtTask.Site,
                WantedReceiptDate = DateTime.Now,
            });
        }

        private void InitializePurchaseRequest(MobilePurchReqLineRow purchReqLine)
        {
            // Unhooking the old row stops its changes from marking this form changed.
            if (PurchReqLine != null)
            {
                PurchReqLine.PropertyChanged -= PurchReqLine_PropertyChanged;
            }

            // Changes pending for the previous row are dropped, so switching lines does not submit
            // them.
            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;

            PurchReqLine = purchReqLine;
            // Example: null gives ReadOnly, a row whose IsNew is true gives Insert, and a saved
            // row gives Update.
            Form.EditState = purchReqLine == null ? FieldEditState.ReadOnly : purchReqLine.IsNew() ? FieldEditState.Insert : FieldEditState.Update;

            if (PurchReqLine != null)
            {
                // The row is hooked only after HasChanges is cleared, so loading does not count as
                // an edit.
                _updateHandler.Attach(PurchReqLine);
                PurchReqLine.PropertyChanged += PurchReqLine_PropertyChanged;
            }
        }

        private void PurchReqLine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        protected override bool OnValidate()
        {
            // With no line nothing is valid. The base checks cover the required part and quantity.
            var valid = PurchReqLine != null && base.OnValidate();
            // Example: 0 or -1 fails with the greater-than-zero message, and 2 passes.
            if (valid && PurchReqLine.OriginalQty <= 0)
            {
                Form.SetFieldInvalid(_qtyField, Resources.ValueNeedsToBeGreaterThanZero);
                Form.FocusOnField(_qtyField);
                valid = false;
            }

            return valid;
        }

        protected override async Task OnSaveChangesAsync()
        {
            // A new line takes the next temporary numbers; the server replaces them.
            if (PurchReqLine.IsNew())
            {
                // Line and release numbers are fetched per task, and the requisition number is
                // stored as text. All three are set before the submit, so the row is stored with
                // them.
                PurchReqLine.LineNo = await _data.GetNextTaskPurchaseRequestLineItemNo(_wt.TaskSeq);
                PurchReqLine.ReleaseNo = await _data.GetNextTaskPurchaseRequestReleaseNo(_wt.TaskSeq);
                PurchReqLine.RequisitionNo = (await _data.GetWorkOrderPurchaseRequestRequisitionNo()).ToString();
            }

            await _updateHandler.SubmitChangesAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            // A new or absent line is rebuilt as a new line for the same task. A saved line is
            // read again by its keys, which drops edits.
            if (PurchReqLine == null || PurchReqLine.IsNew())
            {
                LoadNewPurchaseRequest(_wt);
            }
            else
            {
                // This needs _wt, which any load sets, and it fetches the task again as well as
                // the line.
                await LoadExistingPurchaseRequestAsync(_wt.MobileWorkOrderSeq, PurchReqLine.LineNo, PurchReqLine.ReleaseNo, PurchReqLine.RequisitionNo);
            }
        }

        public override void Clear()
        {
            // Clearing leaves _wt as it was, so a cancel afterwards rebuilds a new line for the
            // same task.
            InitializePurchaseRequest(null);
        }
    }
}
