/*
 * Builds the command field's row: a clickable text filling the width with an image action button
 * after it. The text is colored by whether the command can run.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace WelriVio.UI.Fields
{
    internal partial class CommandHandlerBase
    {
        public CommandHandlerBase(Context context, Field field) : base(context, field)
        {
            var layout = new LinearLayout(context) { Orientation = Android.Widget.Orientation.Horizontal };
            _textView = new TextView(context);
            _textView.Click += OnViewClicked;
            // Width 0 with weight 1 makes the text take all the space the button leaves.
            layout.AddView(_textView, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1));
            // Starts as Gone, so it takes no space until something shows it.
            _actionButton = new AndroidX.AppCompat.Widget.AppCompatImageButton(context) { Visibility = ViewStates.Gone };
            _actionButton.Click += (sender, args) => ActionButtonClick();
            layout.AddView(_actionButton, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
            SetContentView(layout);
        }

        /// <summary>
        /// A command that can run is shown in the brand color, otherwise greyed.
        /// </summary>
        protected void UpdateCommandTextColor()
        {
            // A field that isn't a CommandField counts as unable to run and gets the grey.
            var canExecute = Field is CommandField commandField && commandField.CanExecute;
            View.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(View.Context, canExecute ? Resource.Color.WeltadorPurple : Resource.Color.WeltadorGrayDark)));
        }
    }
}
