using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Graphics.Drawables;
using Android.Views;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// An entry of a drawer, options or bottom menu; OnSelected runs when its platform item is picked.
    /// </summary>
    public class MenuItem : INotifyPropertyChanged
    {
        private static int _lastId = 0x1000;

        private string _text;
        private string _subText;
        private Drawable _icon;
        private int _order;
        private bool _shouldTint;
        private int _tintColor;

        public MenuItem(string text, int? id = null)
        {
            _text = text;
            Id = id ?? Interlocked.Increment(ref _lastId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public string SubText
        {
            get => _subText;
            set => SetProperty(ref _subText, value);
        }

        public Drawable Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        /// <summary>
        /// Whether the icon is tinted with <see cref="TintColor"/>.
        /// </summary>
        public bool ShouldTint
        {
            get => _shouldTint;
            set => SetProperty(ref _shouldTint, value);
        }

        /// <summary>
        /// A color resource id or a color value.
        /// </summary>
        public int TintColor
        {
            get => _tintColor;
            set => SetProperty(ref _tintColor, value);
        }

        /// <summary>
        /// Items with one group id are listed together (a group of the drawer menu); 0 is the main group.
        /// </summary>
        public int GroupId { get; set; }

        public bool IsNavigatorText { get; set; }

        public object Tag { get; set; }

        public Action<MenuItem, IMenuItem> OnSelected { get; set; }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
