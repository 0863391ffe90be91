/*
 * Shows one execution-instance form with an optional signature pad. The constructor receives the
 * navigation parameter, form data, work task and services. OnCreateView inflates the signature
 * layout. When the form data implements ISignatureFormData, it also builds the signature field, a
 * clear button and a title row. OnCreate reloads the task detail and rebuilds the work task. For
 * form data other than ReportInFindKeepFormData, it then loads the execution instance and paints
 * any stored signature onto the field created in OnCreateView. Every finished stroke is written
 * back to the form data as PNG bytes, so the form data always holds the image currently on the
 * canvas.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using System;
using System.IO;

namespace Weltador.Mobile.MWorkOrder.Screens.Reportin
{
    public class ReportInForm : FormFragment<EiFormData>
    {
        private ExecutionInstancesNavParam navParam;
        private Data.Interfaces.IDataHandler _dataHandler;
        private WelriVio.Framework.Data.IUpdateHandler _updateHandler;
        private IUiController _uiController;
        private IAppLookupService _appLookupService;
        private IUser _userInfo;
        private IExecutionInstanceHandler _executionInstanceHandler;
        private WorkTask _wt;
        private LinearLayout _signatureForm;
        private SignatureField _signatureField;

        /// <summary>
        /// The navigation parameter is stored as given, and OnCreate later reads
        /// SelectedWorkTaskKey from it.
        /// </summary>
        public ReportInForm(ExecutionInstancesNavParam navParam, EiFormData formData, WorkTask wt, 
            Data.Interfaces.IDataHandler dataHandler, WelriVio.Framework.Data.IUpdateHandler updateHandler, 
            IUiController uiController, IAppLookupService appLookupService, IUser userInfo,
            IExecutionInstanceHandler executionInstanceHandler)
        {
            this.navParam = navParam;
            this.FormData = formData;
            _dataHandler = dataHandler;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _appLookupService = appLookupService;
            _userInfo = userInfo;
            _executionInstanceHandler = executionInstanceHandler;
            _wt = wt;
        }

        /// <summary>
        /// Async void: the lifecycle does not wait for the awaits below, so later steps run once
        /// the data calls complete.
        /// </summary>
        public async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
            TaskData taskData = await _dataHandler.GetTaskDataDetailAsync(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq, navParam.SelectedWorkTaskKey.TaskSeq);
            // Replaces the work task passed to the constructor with one built from fresh task
            // data, an empty execution instance row and the current user id.
            _wt = new WorkTask(taskData.MobileWorkOrder, taskData.ActiveWorkOrder, taskData.JtTask, new JtExecutionInstanceRow(), taskData.Priority, _userInfo.UserId);
            // if form data is not ReportInFindKeepFormData, loadData
            if (!(FormData is ReportInFindKeepFormData))
            {
                // Loads by mobile work order sequence only; the task sequence used above is not
                // passed.
                await FormData.LoadExecutionInstanceAsync(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
                var signatureData = FormData as ISignatureFormData;
                // Stored bytes are decoded and drawn at the top-left corner of the canvas; an
                // ISignatureFormData with no image leaves the pad blank.
                if (signatureData != null && signatureData.SignatureImage != null)
                {
                    var image = BitmapFactory.DecodeByteArray(signatureData.SignatureImage, 0, signatureData.SignatureImage.Length);
                    // Uses _signatureField, which OnCreateView assigns only for signature form
                    // data.
                    _signatureField.Canvas.DrawBitmap(image, 0, 0, null);
                }
            }
            else
            {
                // Nothing is loaded for this form type, and the form starts as unchanged.
                HasChanges = false;
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Not attached to the container; the returned view is attached by the fragment
            // machinery.
            _signatureForm = (LinearLayout)inflater.Inflate(Resource.Layout.signature_field, container, false);
            var displayLyt = _signatureForm.FindViewById<LinearLayout>(Resource.Id.detailsLayout);
            var sigLayout = _signatureForm.FindViewById<LinearLayout>(Resource.Id.sigLytID);
            var clearBtnLayout = _signatureForm.FindViewById<LinearLayout>(Resource.Id.btnSignatureClear);
            //Create Signature Field texts based on tyep
            if (FormData is ISignatureFormData)
            {
                var signatureFormData = FormData as ISignatureFormData;
                SignatureData signatureData = new SignatureData() { };
                _signatureField = new SignatureField(sigLayout.Context, signatureData);
                // MaxHeight is 250, while the layout height below is 400 pixels.
                _signatureField.MaxHeight = 250;

                LinearLayout.LayoutParams parameter = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 400);

                _signatureField.LayoutParameters = parameter;
                AppCompatButton button = new AppCompatButton(Context)
                {

                    Text = Localisation.Properties.Resources.ClearSignature
                };
                // Clearing wipes both the canvas and the stored bytes, so a later save carries no
                // signature.
                button.Click += (a, b) =>
                {
                    _signatureField.Clear();
                    signatureFormData.SignatureImage = null;
                };

                // On finger lift the stroke is finished, the view redrawn and the whole canvas
                // bitmap saved.
                _signatureField.Touch += (s, e) =>
                {
                    bool handled = false;
                    // if the user is done "drawing", save it
                    if (e.Event.Action == MotionEventActions.Up)
                    {
                        _signatureField.TouchUp();

                        // force a redraw
                        _signatureField.Invalidate();

                        Bitmap sourceBitmap = _signatureField.CanvasBitmap;
                        MemoryStream stream = new MemoryStream();
                        // PNG is lossless, so the quality argument of 0 does not reduce the image.
                        sourceBitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                        byte[] bitmapData = stream.ToArray();

                        signatureFormData.SignatureImage = bitmapData;
                    }
                    // Left unhandled so the field's own touch processing still runs for every
                    // event.
                    e.Handled = handled;
                };

                var displayMetrics = Resources.DisplayMetrics;
                var layout = new LinearLayout(sigLayout.Context)
                {
                    LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(48 * displayMetrics.Density)),
                    Orientation = Orientation.Horizontal
                };
                var title = new AppCompatTextView(sigLayout.Context);
                title.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                { Weight = 1 };
                // On versions above LollipopMr1 the context-free overload is used; older versions
                // need the context overload.
                if (App.AppVersion > Android.OS.BuildVersionCodes.LollipopMr1)
                {
                    title.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Caption);
                }
                else
                {
                    title.SetTextAppearance(Context, Resource.Style.TextAppearance_AppCompat_Caption);
                }
                int[] attr = new int[] { Android.Resource.Attribute.TextColorSecondary, Resource.Attribute.colorControlNormal };
                var additionalformData = FormData as CustomerSignatureFormData;
                var styledAttrs = Context.ObtainStyledAttributes(attr);
                // Index 0 is TextColorSecondary, the first requested attribute; the second entry
                // is not read.
                var colorControlNormal = ContextCompat.GetColor(Context, styledAttrs.GetResourceId(0, default(int)));
                title.SetTextColor(new Android.Graphics.Color(colorControlNormal));
                // 16 units of padding on the left and right: at density 2.0 this is 32 pixels
                // each.
                var verticalPadding = (int)(16 * displayMetrics.Density);
                title.SetPadding(verticalPadding, 0, verticalPadding, 0);
                // Customer signature forms get the customer title; every other signature form gets
                // the personal one.
                if (additionalformData != null)
                {
                    title.Text = Localisation.Properties.Resources.CustomerSignature;
                }
                else
                {
                    title.Text = Localisation.Properties.Resources.MySignature;
                }
                layout.AddView(title);
                // Each dynamic view is inserted at index 0, ahead of any children already in the
                // inflated layouts.
                displayLyt.AddView(layout, 0);
                sigLayout.AddView(_signatureField, 0);
                clearBtnLayout.AddView(button, 0);
            }



            // For form data without a signature, the inflated layout is returned with none of the
            // views added above.
            return _signatureForm;
        }
    }
}
