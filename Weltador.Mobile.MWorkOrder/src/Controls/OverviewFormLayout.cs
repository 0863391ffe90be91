/*
 * Builds, in code, a card whose header holds a title and an expand/collapse button and whose body
 * holds a FormLayout and a footer with a design button and an info button. Assigning Form passes
 * it to the FormLayout and calls OnUpdateForm, which hides the body and toggle when there is no
 * form and otherwise opens or closes the body from the form profile's "IsVisible" flag. ShowForm
 * and HideForm raise BeforeLayoutChange, switch the body's visibility and icon, and write that
 * flag back into the profile. The design button opens FormDesignerDialog through the hosting
 * UmaActivity and refreshes the card on an Ok result; the info button invokes ViewMoreAction.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Support.V7.View;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.Graphics.Drawable;
using Android.Support.V4.Graphics.Drawable;
using Android.Content.Res;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using WelriVio.UI.Controls;
using WelriVio.UI.Forms;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Controls
{
	/// <summary>
	/// Card that displays a form in a body the user can collapse and expand.
	/// </summary>
	public class OverviewFormLayout : CardView
	{
		/// <summary>
		/// Display density, used to turn dp values into pixels.
		/// </summary>
		private float _scaleFactor;
		private FormLayout _formLayout;
		private LinearLayout _contentLayout;
		/// <summary>
		/// The FormLayout's own first child when it is a Button, found and hidden in OnUpdateForm.
		/// </summary>
		private Button _innerFormDesignButton;
		private AppCompatTextView _titleTextView;
        private ImageButton _expandContentButton;
		private Drawable _expandIconMore;
        private Drawable _expandIconLess;
        private AppCompatButton _designButton;

        /// <summary>
        /// Every constructor ends in Initialize, so the child views exist whichever constructor
        /// Android uses to create the card.
        /// </summary>
        public OverviewFormLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public OverviewFormLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public OverviewFormLayout(Context context)
            : base(context)
        {
            Initialize();
        }

		/// <summary>
		/// Gets or sets the form to display data for.
		/// </summary>
		public Form Form
		{
			get
			{
				return _formLayout?.Form;
			}
			set
			{
				// A Form assigned while the FormLayout is missing is dropped.
				if (_formLayout == null)
				{
					return;
				}

				// OnUpdateForm runs only when a different Form is assigned, so setting the same
				// form again does not re-read its profile.
				if (_formLayout.Form != value)
				{
					_formLayout.Form = value;
					OnUpdateForm();
				}
			}
		}

		/// <summary>
		/// Gets or sets the title of the panel.
		/// </summary>
		public String Title
		{
			get
			{
				return _titleTextView?.Text;
            }
			set
			{
				if (_titleTextView != null)
				{
					_titleTextView.Text = value;
				}
			}
		}

		/// <summary>
		/// Raised before the layout is changed.
		/// </summary>
		public event EventHandler BeforeLayoutChange;

		/// <summary>
		/// Action to invoke when the user clicks the more button.
		/// </summary>
		public Action ViewMoreAction { get; set; }

        private void Initialize()
        {
			// Pull attributes from the theme
			int[] attributes = { Android.Resource.Attribute.TextColorSecondary, Resource.Attribute.customHeaderButtonBackground };
            // Indices into styledAttrs follow the attributes array: 0 is the secondary text
            // colour, 1 the header button background.
            TypedArray styledAttrs = Context.ObtainStyledAttributes(attributes);
            int textColor = ContextCompat.GetColor(Context, styledAttrs.GetResourceId(0, 0));
			int headerButtonBackground = styledAttrs.GetResourceId(1, 0);
            // Example: on a screen of density 2.0 the 16 dp padding becomes 32 px and the 48 dp
            // header 96 px.
            _scaleFactor = Resources.DisplayMetrics.Density;

			//Theming for widgets
			var materialContext = new Android.Support.V7.View.ContextThemeWrapper(Context, Resource.Style.Design_Light_NoActionBar);

			// Dimensions
			int padding = (int)(16 * _scaleFactor);

			//Inflate all the layouts
			LinearLayout rootLayout = new LinearLayout(materialContext)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
				Orientation = Android.Widget.Orientation.Vertical,
				LayoutTransition = new LayoutTransition()
			};
			// The LayoutTransition on rootLayout animates its children appearing and disappearing,
			// which covers the body when ShowForm and HideForm switch it.
			AddView(rootLayout);
				
			LinearLayout header = new LinearLayout(materialContext)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(48 * _scaleFactor)),
				Orientation = Android.Widget.Orientation.Horizontal
			};
			header.SetVerticalGravity(GravityFlags.Center);
			rootLayout.AddView(header);

			// Add a title text to the layout
			if (App.AppVersion > Android.OS.BuildVersionCodes.LollipopMr1)
			{
				// Zero width with weight 1 lets the title take the space left over, pushing the
				// expand button to the end of the header.
				_titleTextView = new AppCompatTextView(materialContext)
				{
					LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
					{
						Weight = 1,
					}
				};
				_titleTextView.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Medium);
			}
			else // Pre API 23 the markup above is not supported in style files:-(
			{
				_titleTextView = new AppCompatTextView(materialContext);
				_titleTextView.SetTextAppearance(Context, Resource.Style.TextAppearance_AppCompat_Medium);
			}
			_titleTextView.SetTextColor(new Color(textColor));
			_titleTextView.SetPadding(padding, 0, padding, 0);
			header.AddView(_titleTextView);

			//Get the icons for expanded/collasped layout
			_expandIconLess = GetTintedDrawable(Resource.Drawable.ic_expand_less, textColor);
			_expandIconMore = GetTintedDrawable(Resource.Drawable.ic_expand_more, textColor);

			_expandContentButton = new AppCompatImageButton(materialContext);
			_expandContentButton.SetBackgroundResource(headerButtonBackground);
			// The toggle starts with the 'less' icon because the body starts visible.
			_expandContentButton.SetImageDrawable(_expandIconLess);
			_expandContentButton.Click += ExpandContentButton_Click;
			header.AddView(_expandContentButton);

			//Add the body
			_contentLayout = new LinearLayout(Context)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
				Orientation = Android.Widget.Orientation.Vertical
			};
			rootLayout.AddView(_contentLayout);

			// The FormLayout sits inside _contentLayout, so hiding the body hides the form and the
			// footer together.
			_formLayout = new FormLayout(Context)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
			};
			_contentLayout.AddView(_formLayout);

			// Add the footer
			LinearLayout footerLayout = new LinearLayout(Context, null, Resource.Attribute.customButtonBarLayoutStyle)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
				Orientation = Android.Widget.Orientation.Horizontal
			};
			footerLayout.SetGravity(GravityFlags.End | GravityFlags.CenterVertical);

			//Create the button
			_designButton = new AppCompatButton(materialContext, null, Resource.Attribute.customButtonBarButtonStyle)
			{
				Text = WelriVio.UI.Properties.Resources.Design
			};
			_designButton.Click += DesignButton_Click;
			footerLayout.AddView(_designButton);

			// More button
			AppCompatImageButton moreButton = new AppCompatImageButton(materialContext);
			moreButton.SetImageDrawable(GetTintedDrawable(Resource.Drawable.ic_info_outline, textColor));
			moreButton.SetBackgroundResource(headerButtonBackground);
			moreButton.Click += MoreButton_Click;
			footerLayout.AddView(moreButton);

			// The footer is added after the FormLayout, so it sits below the form.
			_contentLayout.AddView(footerLayout);
		}

		private async void DesignButton_Click(object sender, EventArgs eventArgs)
		{
			// Nothing happens without a form or when the form does not allow designing.
			if ((Form?.IsDesignerAllowed ?? false) == true)
			{
				var activity = new Intent(Application.Context, typeof(FormDesignerDialog));
				// The designer is started through UmaActivity's StartActivityForResultAsync, so
				// the card must be hosted by an UmaActivity; otherwise the click is ignored.
				if (!(Context is UmaActivity umaActivity))
				{
					return;
				}

				var result = await umaActivity.StartActivityForResultAsync(activity, Form);
				// Only an Ok result refreshes the card, re-reading visibility and design
				// permission from the form.
				if (result.ResultCode == Result.Ok)
				{
					OnUpdateForm();
				}
			}
		}

		private void OnUpdateForm()
		{
			// A Button found as the FormLayout's first child is hidden; the card offers its own
			// design button in the footer.
			_innerFormDesignButton = _formLayout.GetChildAt(0) as Button;
            if(_innerFormDesignButton != null)
            {
                _innerFormDesignButton.Visibility = ViewStates.Gone;
            }
            
			// Without a form, the body and toggle are hidden and the design button keeps whatever
			// visibility it had.
			if (Form == null)
			{
				_contentLayout.Visibility = ViewStates.Gone;
				_expandContentButton.Visibility = ViewStates.Gone;
				return;
			}

			_expandContentButton.Visibility = ViewStates.Visible;

			// The "IsVisible" key defaults to true, so a form with no stored state opens expanded.
			if (Form.Profile.GetBoolean("IsVisible", true)) // default open
			{
				ShowForm();
			}
			else
			{
				HideForm();
			}

			_designButton.Visibility = (Form.IsDesignerAllowed) ? ViewStates.Visible : ViewStates.Gone;


		}

		private void MoreButton_Click(object sender, EventArgs eventArgs)
		{
            ViewMoreAction?.Invoke();
		}

		private void ExpandContentButton_Click(object sender, EventArgs e)
		{
            // The toggle acts on the body's current visibility, not on the stored profile flag.
            if (_contentLayout.Visibility == ViewStates.Visible)
            {
				HideForm();
			}
            else
            {
				ShowForm();
            }
		}

		private void ShowForm()
		{
			// BeforeLayoutChange is raised before the visibility changes, so handlers run while
			// the old layout is still in place.
			BeforeLayoutChange?.Invoke(this, EventArgs.Empty);
			_contentLayout.Visibility = ViewStates.Visible;
			_expandContentButton.SetImageDrawable(_expandIconLess);

			// Any exception while storing the flag, including one from a null Form, is swallowed,
			// so the body still opens.
			try
            {
				Form.Profile.Set("IsVisible", true);
            }
			catch { }
        }

		private void HideForm()
        {
			BeforeLayoutChange?.Invoke(this, EventArgs.Empty);
			_contentLayout.Visibility = ViewStates.Gone;
			_expandContentButton.SetImageDrawable(_expandIconMore);
			// The state is only stored when a form is present.
			Form?.Profile.Set("IsVisible", false);
		}

		/// <summary>
		/// Returns an icon that is tinted in the given color
		/// </summary>
		/// <param name="iconResourceId">Icon's Android resource Id</param>
		/// <param name="tintColor">The color to tint with</param>
		/// <returns>A tinted icon</returns>
		private Drawable GetTintedDrawable(int iconResourceId, int tintColor)
		{
			// The vector is loaded against the current theme and tinted with the given colour,
			// here the theme's secondary text colour, so the icons match the title.
			VectorDrawableCompat drawable = VectorDrawableCompat.Create(this.Context.Resources, iconResourceId, this.Context.Theme);
			DrawableCompat.SetTint(drawable, tintColor);

			return drawable;
		}
	}
}
