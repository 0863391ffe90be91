/*
 * Shows a full-screen dialog fragment with a toolbar, a title, a hidden signature button and
 * Back/Next text buttons, and lets a caller await how it was closed. ShowAsync puts the dialog up
 * and returns a task that OnDismiss completes with the flag stored by EndDialog, which is false
 * unless EndDialog(true) ran first. Property setters store their values until OnCreateView builds
 * the views, then also apply them straight to the views. Subclasses supply the three click
 * handlers and can listen for toolbar menu clicks through OnActionMenuItemClicked.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using Unity;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;

namespace Weltador.Mobile.MWorkOrder.Screens.Dialogs
{
    /// <summary>
    /// This is generic base class for app fragment with action bar.
    /// DialogForms are made using this class and customised when needed
    /// </summary>

    public abstract class AppDialogBase : AppCompatDialogFragment, Android.Support.V7.Widget.Toolbar.IOnMenuItemClickListener
    {

        private AppCompatButton _actionButtonBack;
        private AppCompatButton _actionButtonNext;
        private Toolbar _toolbar;
        /// <summary>
        /// Created by Result() each time ShowAsync runs and completed once in OnDismiss. Because
        /// the instance is retained, it survives a configuration change while the caller is still
        /// awaiting.
        /// </summary>
        private TaskCompletionSource<bool> _result;
        /// <summary>
        /// Defaults to false, so closing with back or a touch outside gives false unless
        /// EndDialog(true) was called.
        /// </summary>
        private bool _resultFlag;
        private TextView _titleView;
        private Button _signatureButton;
        private string _title;
        /// <summary>
        /// Visibility and titles are kept in fields so values set before OnCreateView are applied
        /// when the buttons are created. The Enable setters keep no field and only act on an
        /// existing button.
        /// </summary>
        private ViewStates _backButtonVisibility = ViewStates.Visible;
        private ViewStates _nextButtonVisibility = ViewStates.Visible;
        private String _backButtonTitle;
        private String _nextButtonTitle;

        public event EventHandler<EventArgs> OnCreateViewCompleted;
        public event EventHandler<IMenuItem> OnActionMenuItemClicked;
        public string Title { 
            get { 
                return _title; 
            } 

            set {
                _title = value;
                if (_titleView != null)
                    _titleView.Text = value;
            } 
        }

        public bool EnableBackButton { set {  if (_actionButtonBack != null) 
                    { 
                        _actionButtonBack.Enabled = value;
                        // Text colour follows the enabled state: colorPrimaryDefault when enabled,
                        // colorPrimaryDefaultDisable when disabled.
                        _actionButtonBack.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, _actionButtonBack.Enabled ? Resource.Color.colorPrimaryDefault : Resource.Color.colorPrimaryDefaultDisable)));
                    }
                } 
        }
        public bool EnableNextButton { set {  if (_actionButtonNext != null)
                    { 
                        _actionButtonNext.Enabled = value;
                        _actionButtonNext.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, _actionButtonNext.Enabled ? Resource.Color.colorPrimaryDefault : Resource.Color.colorPrimaryDefaultDisable)));
                    }
                } 
            } 
        public ViewStates BackButtonVisibility { set {  _backButtonVisibility = value; if (_actionButtonBack != null) { _actionButtonBack.Visibility = value; } } }
        public ViewStates NextButtonVisibility { set {  _nextButtonVisibility = value; if (_actionButtonNext != null) { _actionButtonNext.Visibility = value; } } }
        public ViewStates SignatureViewVisibility { set {  if (_signatureButton != null) { _signatureButton.Visibility = value; } } }        
        public string BackButtonTitle { set {  _backButtonTitle = value; if (_actionButtonBack != null) { _actionButtonBack.Text = value; } } }
        public string NextButtonTitle { set {  _nextButtonTitle = value; if (_actionButtonNext != null) { _actionButtonNext.Text = value; } } }

        public Toolbar Toolbar
        {
            get { return _toolbar; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            //remove the local titlebar
            SetStyle(StyleNormal, Android.Resource.Style.ThemeLightNoTitleBar);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View alertView = inflater.Inflate(Resource.Layout.AppDialogBase, container, false);
            alertView.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.pageBackground)));

            _toolbar = alertView.FindViewById<Toolbar>(Resource.Id.toobar);
            // Toolbar menu clicks go to OnMenuItemClick and are forwarded to
            // OnActionMenuItemClicked.
            _toolbar.SetOnMenuItemClickListener(this);

            _titleView = alertView.FindViewById<TextView>(Resource.Id.titleView);
            if (_titleView != null)
            {
                _titleView.Text = _title;
                _titleView.Typeface = Android.Graphics.Typeface.DefaultBold;
            }

            _signatureButton = alertView.FindViewById<Button>(Resource.Id.signatureBtn);
            if (_signatureButton != null)
            {
                _signatureButton.Text = Localisation.Properties.Resources.ClickToSign;
                // Starts hidden, and only SignatureViewVisibility shows it.
                _signatureButton.Visibility = ViewStates.Gone;
                _signatureButton.Click += SignatureButton_Click;
            }

            _actionButtonBack = alertView.FindViewById<AppCompatButton>(Resource.Id.actionBtnBack);
            if (_actionButtonBack != null)
            {
                // Multiplying by a fully transparent colour gives alpha 0, so the button
                // background is not drawn and only its text shows.
                _actionButtonBack.Background.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(Context, Android.Resource.Color.Transparent)), PorterDuff.Mode.Multiply);
                _actionButtonBack.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimaryDefaultDisable)));
                _actionButtonBack.Click += ActionButtonBack_Click;
                // Back starts disabled and greyed, so a subclass has to set EnableBackButton to
                // true to use it.
                _actionButtonBack.Text = _backButtonTitle == null ? Localisation.Properties.Resources.Back.ToUpper() : _backButtonTitle;
                _actionButtonBack.Enabled = false;
                _actionButtonBack.Visibility = _backButtonVisibility;
            }

            _actionButtonNext = alertView.FindViewById<AppCompatButton>(Resource.Id.actionBtnNext);
            if (_actionButtonNext != null)
            {
                _actionButtonNext.Background.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(Context, Android.Resource.Color.Transparent)), PorterDuff.Mode.Multiply);
                // Next keeps its default enabled state and gets a lighter colour than the Enable
                // setters use.
                _actionButtonNext.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.colorPrimaryLight)));
                _actionButtonNext.Click += ActionButtonNext_Click;
                _actionButtonNext.Text = _nextButtonTitle == null ? Localisation.Properties.Resources.Next.ToUpper() : _nextButtonTitle;
                _actionButtonNext.Visibility = _nextButtonVisibility;
            }

            RetainInstance = true;
            // Raised after every view above is set up, so handlers can use the setters and reach
            // the views directly.
            OnCreateViewCompleted?.Invoke(this, EventArgs.Empty);

            return alertView;

        }

        public async Task<bool> ShowAsync(FragmentManager supportFragmentManager)
        {
            // With no fragment manager nothing is shown and the caller gets false at once.
            if (supportFragmentManager == null)
                return await Task.FromResult(false);

            var fragmentTransaction = supportFragmentManager.BeginTransaction();
            // Any fragment already shown under the "dialog" tag is removed in the same
            // transaction, so only one such dialog is up at a time.
            var prevFragment = supportFragmentManager.FindFragmentByTag("dialog");
            if (prevFragment != null)
            {
                fragmentTransaction.Remove(prevFragment);
            }
            fragmentTransaction.AddToBackStack(null);
            Show(fragmentTransaction, "dialog");

            // Show only commits the transaction, so _result is created before the dialog can be
            // dismissed and OnDismiss can complete it.
            return await Result();
        }

        private async Task<bool> Result()
        {
            _result = new TaskCompletionSource<bool>();
            return await _result.Task;
        }

        public void EndDialog(bool result)
        {
            _resultFlag = result;
            Dismiss();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            try
            {
                // SetResult throws if the task is already completed or _result was never created.
                // The catch swallows both, so a second dismissal does not crash.
                _result.SetResult(_resultFlag);
            }
            catch
            {
                // ignored
            }
            base.OnDismiss(dialog);
        }

        public override void OnDestroyView()
        {
            // Clearing the dismiss message on a retained dialog stops view destruction during a
            // configuration change from counting as a dismissal, so the awaited result is not
            // completed early.
            if (Dialog != null && RetainInstance)
                Dialog.SetDismissMessage(null);
            base.OnDestroyView();
        }


        protected abstract void SignatureButton_Click(object sender, EventArgs e);

        protected abstract void ActionButtonBack_Click(object sender, EventArgs e);

        protected abstract void ActionButtonNext_Click(object sender, EventArgs e);

        //We need this method to enable false the menu item click in class that is extending this class if needed.

        public bool OnMenuItemClick(IMenuItem item)
        {
            OnActionMenuItemClicked?.Invoke(this, item);
            // Returns true only when a subscriber exists. Otherwise the click is reported as
            // unhandled and the toolbar handles it as usual.
            return this.OnActionMenuItemClicked != null;
        }
    }
}
