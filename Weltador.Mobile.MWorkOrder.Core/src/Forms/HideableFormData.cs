/*
 * Keeps a form's visibility flag and stores it in a per-form subgroup of the roaming profile
 * settings. The constructor reads the stored flag, the toggle command flips IsVisible, and the
 * private setter raises the property change before calling OnIsVisibleChanged, which writes the
 * new value back. Without a profile nothing is read or written and the form simply starts visible.
 */
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Profiles;
using WelriVio.UI;
using WelriVio.UI.Forms;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Forms
{
    public abstract class HideableFormData : FormData
    {
        private readonly ISettings _roamingProfileSettings;
        public const string TRUE = "TRUE";
        bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            private set
            {
                // Assigning the same value does nothing, so the notification and the settings
                // write happen only on a real change.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(() => IsVisible);
                    OnIsVisibleChanged();
                }
            }
        }
        public ICommand ToggleVisibilityCommand { get; private set; }
        public string FormName { get; private set; }

        protected HideableFormData(string formName, IRoamingProfile roamingProfile)
        {
            FormName = formName;

            // Without a profile the constructor returns early, leaving the settings group and
            // ToggleVisibilityCommand null.
            if (roamingProfile == null)
            {
                _isVisible = true;
                return;
            }

            var viewPath = RoamingProfileNames.GetViewPath(formName);
            _roamingProfileSettings = roamingProfile.Settings.GetSubGroup(viewPath);
            // A form with no stored entry starts visible.
            _isVisible = _roamingProfileSettings.GetBoolean("IsVisible", true);
            ToggleVisibilityCommand = Command.FromMethod(OnToggleVisibilityCommand);
        }

        private void OnToggleVisibilityCommand()
        {
            IsVisible = !IsVisible;
        }

        /// <summary>
        /// Overrides should call this base method so the setting keeps being saved.
        /// </summary>
        protected virtual void OnIsVisibleChanged()
        {
            if (_roamingProfileSettings != null)
            {
                _roamingProfileSettings.Set("IsVisible", IsVisible);
            }
        }
    }
}
