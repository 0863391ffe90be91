/*
 * Shows a dialog for capturing a handwritten signature into form data that implements
 * ISignatureFormData. On the first start the drawing field, a title row and Clear/Confirm buttons
 * are built in code and added to the inflated layout. After each stroke the whole canvas is stored
 * as PNG bytes in SignatureImage, and any stored image is drawn back when the dialog is built.
 * ShowAsync awaits a result that OnDismiss completes. It is true only after Confirm.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Weltador.Mobile.MWorkOrder.Services;
using WelriVio.Framework;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Screens.Dialogs
{
    /// <summary>
    /// This class is actually used to replace the alerts and toasts that are not made as springboard tiles.
    /// It is a form for the parameters needed for the service call but this form does not start a service call.
    /// </summary>
    /// <seealso cref="Android.Support.V7.App.AppCompatDialogFragment" />
    public class SignatureDialog : AppCompatDialogFragment
    {
        private WizardNavigationParameters _wizardParm;
        /// <summary>
        /// Null until LoadData builds the views. OnStart uses it to build them only once.
        /// </summary>
        private SignatureField _signatureField;
        private TaskCompletionSource<bool> _result;
        /// <summary>
        /// Set to true only by the Confirm button. Any other dismissal gives false.
        /// </summary>
        private bool _resultFlag;
        /// <summary>
        /// Kept from OnCreateView so LoadData, which runs later in OnStart, can find the layout
        /// containers.
        /// </summary>
        private View _viewDlg;

        public SignatureDialog(WizardNavigationParameters wizardParm)
        {
            _wizardParm = wizardParm;            
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _viewDlg = inflater.Inflate(Resource.Layout.SignatureDialog, container, false);
            return _viewDlg;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The views are built on the first start only; a later start, after the user left the
            // app and returned, keeps them.
            if (_signatureField == null)
                LoadData();
        }

        /// <summary>
        /// The views are built once, so the signature already in the form data is drawn back onto
        /// the canvas at the end.
        /// </summary>
        private void LoadData()
        {
            if (_viewDlg != null)
            { 
                LinearLayout signDataView = _viewDlg.FindViewById<LinearLayout>(Resource.Id.SignDataView);
                
                LinearLayout signDataControls = _viewDlg.FindViewById<LinearLayout>(Resource.Id.SignDataControls);

                LinearLayout signTitleView = _viewDlg.FindViewById<LinearLayout>(Resource.Id.SignTitleView);

                if (_wizardParm != null)
                {                    
                    // If the form data does not implement ISignatureFormData, nothing is built and
                    // _signatureField stays null, so each later start tries again.
                    if (_wizardParm.FormData is ISignatureFormData signatureFormData)
                    {

                        var signatureData = new SignatureData();

                        _signatureField = new SignatureField(signDataView.Context, signatureData)
                        {
                            MaxHeight = 250
                        };

                        // The height of 400 is in raw pixels, not scaled by screen density like
                        // the rows below.
                        LinearLayout.LayoutParams InputViewLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 400);
                        _signatureField.LayoutParameters = InputViewLayoutParams;

                        AppCompatButton clearSignatureBtn = new AppCompatButton(Context)
                        {
                            Text = Localisation.Properties.Resources.ClearSignature
                        };
                        
                        clearSignatureBtn.Click += (s, e) => 
                        {
                            _signatureField.Clear();
                            // The image is cleared as well as the canvas, so an empty pad is
                            // stored as no signature, not as a blank PNG.
                            signatureFormData.SignatureImage = null;
                        };

                        AppCompatButton confirmSignatureBtn = new AppCompatButton(Context)
                        {
                            Text = Localisation.Properties.Resources.Confirm
                        };

                        confirmSignatureBtn.Click += (s, e) =>
                        {
                            _resultFlag = true;
                            // The flag is set before Dismiss because OnDismiss reads it to
                            // complete the awaited task.
                            Dismiss();
                        };

                        _signatureField.Touch += (s, e) =>
                        {
                            bool handled = false;

                            // Only lifting the finger saves the image, so one stroke gives one
                            // snapshot and not one per move event.
                            if (e.Event.Action == MotionEventActions.Up)
                            {                                
                                // The stroke is finished and redrawn before the bitmap is read so
                                // the snapshot includes it.
                                _signatureField.TouchUp();
                                _signatureField.Invalidate();

                                Android.Graphics.Bitmap bitmap = _signatureField.CanvasBitmap;
                                MemoryStream stream = new MemoryStream();
                                // Each snapshot re-encodes the whole canvas. PNG is lossless, so
                                // the quality argument 0 does not reduce fidelity.
                                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 0, stream);
                                byte[] byteArray = stream.ToArray();

                                signatureFormData.SignatureImage = byteArray;
                            }

                            // Left false so the field still gets the event itself and can draw.
                            e.Handled = handled;
                        };

                        float density = Resources.DisplayMetrics.Density;
                        LinearLayout linearLayoutStore = new LinearLayout(signDataView.Context)
                        {
                            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int) (48*density)),
                            Orientation = Android.Widget.Orientation.Horizontal
                        };

                        AppCompatTextView txtView;

                        // SetTextAppearance(int) exists from API 23, the level after LollipopMr1.
                        // Older versions need the overload that takes a Context.
                        if (App.AppVersion > Android.OS.BuildVersionCodes.LollipopMr1)
                        {
                            txtView = new AppCompatTextView(signDataView.Context)
                            {
                                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                                {
                                    Weight = 1
                                }
                        };
                            txtView.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Title);
                        }
                        else
                        {
                            txtView = new AppCompatTextView(signDataView.Context);
                            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                            layoutParams.Weight = 1;
                            txtView.LayoutParameters = layoutParams;
                            txtView.SetTextAppearance(signDataView.Context, Resource.Style.TextAppearance_AppCompat_Title);
                        }                        

                        int[] attrs = { Android.Resource.Attribute.TextColorSecondary, Resource.Attribute.colorControlNormal };
                        CustomerSignatureFormData customerSignature = _wizardParm.FormData as CustomerSignatureFormData;
                        Android.Content.Res.TypedArray ta = this.Context.ObtainStyledAttributes(attrs);
                        // Index 0 is TextColorSecondary. GetResourceId gives the colour resource
                        // it points to, and ContextCompat resolves that to an ARGB value.
                        int id = ContextCompat.GetColor(Context, ta.GetResourceId(0, 0));

                        txtView.SetTextColor(new Android.Graphics.Color(id));
           
                        int padding = (int)(16 * density);
                        txtView.SetPadding(padding, 0, padding, 0);

                        // The title depends only on whether the form data is
                        // CustomerSignatureFormData. Any other signature form gets the user's own
                        // heading.
                        if (customerSignature != null)                        
                            txtView.Text = Localisation.Properties.Resources.CustomerSignature;
                        else
                            txtView.Text = Localisation.Properties.Resources.MySignature;

              
                        linearLayoutStore.AddView(txtView);
                        signDataControls.AddView(linearLayoutStore, 0);
                        signDataView.AddView(_signatureField, 0);
                        // Each view is inserted at index 0, so the last one added comes first.
                        // Confirm is added after Clear and so appears before it.
                        signTitleView.AddView(clearSignatureBtn, 0);
                        signTitleView.AddView(confirmSignatureBtn, 0);

                        if (signatureFormData != null)
                        {
                            if(signatureFormData.SignatureImage != null)                            
                            {                         
                                // Restores an existing signature, for example after the dialog is
                                // shown again for the same form data, by replacing the canvas
                                // bitmap with the decoded PNG.
                                var bitmapImage = Android.Graphics.BitmapFactory.DecodeByteArray(signatureFormData.SignatureImage, 0, signatureFormData.SignatureImage.Length);
                                _signatureField.CanvasBitmap = bitmapImage;
                            }
                        }

                    }
                }
            }
        }


        public async Task<bool> ShowAsync(FragmentManager supportFragmentManager)
        {
            if (supportFragmentManager == null)
                return await Task.FromResult(false);

            var fragmentTransaction = supportFragmentManager.BeginTransaction();
            var prevFragment = supportFragmentManager.FindFragmentByTag("dialog");
            if (prevFragment != null)
            {
                fragmentTransaction.Remove(prevFragment);
            }
            fragmentTransaction.AddToBackStack(null);
            // As in AppDialogBase, a fragment under the "dialog" tag is replaced and the back
            // stack entry lets back close the dialog.
            Show(fragmentTransaction, "dialog");

            return await Result();
        }

        private async Task<bool> Result()
        {
            _result = new TaskCompletionSource<bool>();
            return await _result.Task;
        }
        
        public override void OnDismiss(IDialogInterface dialog)
        {
            // Completes the task returned by ShowAsync with true only when Confirm was pressed.
            _result.SetResult(_resultFlag);
            base.OnDismiss(dialog);
        }       
    }
}
