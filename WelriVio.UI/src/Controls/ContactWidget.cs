/*
 * Holds one contact's display data, such as its id, name, phone numbers, email, picture bytes and
 * two flags, and sets each one through SetProperty so that bound views can be told of changes.
 * Both flags start as true, so a new widget is enabled and has MS Teams turned on until they are
 * set otherwise.
 */
using WelriVio.UI.Observables;

namespace WelriVio.UI.Controls
{
    public class ContactWidget : ObservableBase
    {
        private bool _isEnabled = true;
        private string _id;
        private string _name;
        private string _workPhone;
        private string _mobileNo;
        private string _email;
        private byte[] _picture;
        private bool _isMsTeamsEnabled = true;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string WorkPhone
        {
            get => _workPhone;
            set => SetProperty(ref _workPhone, value);
        }

        public string MobileNo
        {
            get => _mobileNo;
            set => SetProperty(ref _mobileNo, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// Changing the array's contents in place does not pass through this setter, so it raises
        /// no change notification.
        /// </summary>
        public byte[] Picture
        {
            get => _picture;
            set => SetProperty(ref _picture, value);
        }

        public bool IsMsTeamsEnabled
        {
            get => _isMsTeamsEnabled;
            set => SetProperty(ref _isMsTeamsEnabled, value);
        }
    }
}
