/*
 * Hosts a map rendered as HTML in a WebView, with a card panel below it, and serves as the native
 * side of a MapElement. The constructor links itself to the MapElement, builds the views and loads
 * the element's HTML last. When the provider is disabled, it shows only a text placeholder.
 * Page-finished events and script messages flow back to the MapElement, while the MapElement
 * drives the page through InvokeJsFunction and the panel through ShowCardPanel and CloseCardPanel.
 * The panel's back, forward and close buttons either forward to the MapElement or hide the panel.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using WelriVio.Framework.UI.Cards;
using WelriVio.Localization;
using WelriVio.Services.Parameters;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.Utility;
using Java.Interop;
using Java.Lang;
using Object = Java.Lang.Object;

namespace WelriVio.Framework.UI.Elements.Maps;

public class MapElementView : LinearLayout, INativeMapElement
{
    private readonly MapElement _mapElement;
    private WebView _webView;
    private ScrollView _cardPanelContainer;
    private CardPanel _cardPanel;
    private ImageButton _cardPanelCloseButton;
    private ImageButton _cardPanelBackButton;
    private ImageButton _cardPanelForwardButton;
    private TextView _cardPanelCountLabel;
    private readonly Context _context;

    public MapElementView(Context context, MapElement mapElement) : base(context)
    {
        _context = context;
        _mapElement = mapElement;
        // Registers this view as the element's native counterpart so the MapElement can call back
        // into it.
        _mapElement.NativeMapElement = this;
        Orientation = Android.Widget.Orientation.Vertical;

        // With mapping disabled the constructor returns early, so the WebView and card panel
        // fields stay unset.
        if (_mapElement.MapElementProvider == MapElementProvider.Disabled)
        {
            var placeholder = new TextView(_context)
            {
                Text = Strings.EmbeddedMappingIsDisabledOnThisPlatform,
                TextAlignment = TextAlignment.Center,
                Gravity = GravityFlags.CenterVertical
            };
            var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            layoutParams.AddRule(LayoutRules.AlignParentLeft);
            layoutParams.SetMarginDp(_context, left: 16);
            placeholder.LayoutParameters = layoutParams;
            AddView(placeholder);
            return;
        }

        _webView = new WebView(_context);
        // Script must be enabled for the map page and for calls made through InvokeJsFunction.
        _webView.Settings.JavaScriptEnabled = true;
        
        var client = new CustomWebViewClient();
        client.PageFinished += (s, e) =>
        {
            _mapElement.OnMapPageLoaded();
        };
        _webView.SetWebViewClient(client);
        // Exposes a MessageHandler object to page script under the name MessageHandler, so script
        // can call its Invoke method.
        _webView.AddJavascriptInterface(new MessageHandler(_mapElement, _context), "MessageHandler");
        // Zero height with weight 1 lets the WebView fill whatever vertical space the card panel
        // does not take.
        _webView.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, 0, 1.0f);
        AddView(_webView);
        
        _cardPanelContainer = new ScrollView(_context);
        var cardPanelLayout = new LinearLayout(_context)
        {
            Orientation = Android.Widget.Orientation.Vertical,
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent),
        };
        // The panel starts hidden; ShowCardPanel makes it visible.
        _cardPanelContainer.Visibility = ViewStates.Gone;
        _cardPanelContainer.AddView(cardPanelLayout);
        AddView(_cardPanelContainer);

        // The 38 dp bar height sizes the first row and the square close button, and sets the width
        // of the back and forward buttons.
        var barHeight = (int) DisplayHelper.ConvertDpToPixel(38, _context);
        var firstCardPanelRow = new RelativeLayout(_context)
        {
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, barHeight)
        };
        var secondCardPanelRow = new LinearLayout(_context)
        {
            Orientation = Android.Widget.Orientation.Horizontal,
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent),
        };
        _cardPanelCountLabel = new TextView(_context, null, Resource.Style.MapElementCardPanelContainerLabel)
        {
            Text = "1 / 2",
            Gravity = GravityFlags.CenterVertical
        };
        var countLabelLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
        countLabelLayoutParams.AddRule(LayoutRules.AlignParentStart);
        countLabelLayoutParams.SetMarginDp(_context, left: 16);
        _cardPanelCountLabel.LayoutParameters = countLabelLayoutParams;
        firstCardPanelRow.AddView(_cardPanelCountLabel);
        
        _cardPanelCloseButton = new ImageButton(_context);
        var closeButtonLayoutParams = new RelativeLayout.LayoutParams(barHeight, barHeight);
        closeButtonLayoutParams.AddRule(LayoutRules.AlignParentEnd);
        _cardPanelCloseButton.LayoutParameters = closeButtonLayoutParams;
        _cardPanelCloseButton.SetBackgroundColor(Color.Transparent);
        _cardPanelCloseButton.SetImageDrawable(new UmaImageView(_context, IconUtils.Close, UmaColors.WeltadorGrayDark.ToUIColor()).ToDrawable(24, 24));
        _cardPanelCloseButton.Click += CloseCardPanelButtonClicked;
        firstCardPanelRow.AddView(_cardPanelCloseButton);
        
        _cardPanelBackButton = new ImageButton(_context);
        _cardPanelBackButton.LayoutParameters = new LinearLayout.LayoutParams(barHeight, LayoutParams.MatchParent);
        _cardPanelBackButton.SetBackgroundColor(Color.Transparent);
        _cardPanelBackButton.SetImageDrawable(new UmaImageView(_context, IconUtils.CaretLeft, UmaColors.WeltadorGrayDark.ToUIColor()).ToDrawable(32, 32));
        _cardPanelBackButton.Click += BackCardPanelButtonClick;
        secondCardPanelRow.AddView(_cardPanelBackButton);
        
        _cardPanel = new CardPanel(_context);
        // Weight 1 lets the card take the row width left between the back and forward buttons.
        _cardPanel.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent, 1f);
        secondCardPanelRow.AddView(_cardPanel);
        
        _cardPanelForwardButton = new ImageButton(_context);
        _cardPanelForwardButton.LayoutParameters = new LinearLayout.LayoutParams(barHeight, LayoutParams.MatchParent);
        _cardPanelForwardButton.SetBackgroundColor(Color.Transparent);
        _cardPanelForwardButton.SetImageDrawable(new UmaImageView(_context, IconUtils.CaretRight, UmaColors.WeltadorGrayDark.ToUIColor()).ToDrawable(32, 32));
        _cardPanelForwardButton.Click += ForwardCardPanelButtonClick;
        secondCardPanelRow.AddView(_cardPanelForwardButton);
        
        cardPanelLayout.AddView(firstCardPanelRow);
        cardPanelLayout.AddView(secondCardPanelRow);
        
        // Loads the element's HTML as a page with no base URL; CustomWebViewClient raises
        // PageFinished once it has loaded.
        _webView.LoadDataWithBaseURL(null, _mapElement.Html, "text/html", null, null);
    }

    /// <summary>
    /// The back and forward handlers only forward to the MapElement; this view changes no panel
    /// state itself.
    /// </summary>
    private void ForwardCardPanelButtonClick(object sender, EventArgs e)
    {
        _mapElement?.ForwardCardPanel();
    }

    private void BackCardPanelButtonClick(object sender, EventArgs e)
    {
        _mapElement?.BackCardPanel();
    }

    private void CloseCardPanelButtonClicked(object sender, EventArgs eventArgs)
    {
        CloseCardPanel();
    }

    public void InvokeJsFunction(string function, string[] args)
    {
        // Runs the call through a javascript: URL so it executes in the loaded page; a blank
        // conversion result is skipped.
        var jsCall = MapElement.ConvertToJSCall(function, args);
        if (string.IsNullOrWhiteSpace(jsCall))
        {
            return;
        }
        _webView.LoadUrl("javascript:" + jsCall);
    }

    /// <summary>
    /// Closes the panel instead of showing it when there is no current pin or no card definition
    /// for it. A blank CardCountLabel hides the count and both navigation buttons, leaving a single
    /// card with only the close button.
    /// </summary>
    public void ShowCardPanel()
    {
        if (_mapElement.CurrentCardPin == null)
        {
            CloseCardPanel();
            return;
        }

        var cardDef = _mapElement.GetCardDefForPin(_mapElement.CurrentCardPin);
        if (cardDef == null)
        {
            CloseCardPanel();
            return;
        }
        
        _cardPanel.CardData = _mapElement.CurrentCardPin.CardData;
        _cardPanel.CardDef = cardDef;
        _cardPanelContainer.Visibility = ViewStates.Visible;

        if (string.IsNullOrWhiteSpace(_mapElement.CardCountLabel))
        {
            _cardPanelCountLabel.Visibility = ViewStates.Gone;
            _cardPanelBackButton.Visibility = ViewStates.Gone;
            _cardPanelForwardButton.Visibility = ViewStates.Gone;
            return;
        }
        
        _cardPanelCountLabel.Text = _mapElement.CardCountLabel;
        _cardPanelCountLabel.Visibility = ViewStates.Visible;
        _cardPanelBackButton.Visibility = ViewStates.Visible;
        _cardPanelForwardButton.Visibility = ViewStates.Visible;
    }

    public void CloseCardPanel()
    {
        _cardPanelContainer.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// Turns the WebView's page-finished callback into a C# event.
    /// </summary>
    private class CustomWebViewClient : WebViewClient
    {
        public event EventHandler PageFinished;

        public override void OnPageFinished(WebView view, string url)
        {
            PageFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}

/// <summary>
/// Bridge object handed to the WebView; page script calls Invoke with a message string.
/// </summary>
public class MessageHandler : Object
{
    private readonly MapElement _mapElement;
    private readonly Context _context;

    public MessageHandler(MapElement mapElement, Context context)
    {
        _mapElement = mapElement;
        _context = context;
    }

    /// <summary>
    /// Export publishes the method to Java under its name, and JavascriptInterface lets page script
    /// call it. WebView invokes it off the UI thread, so the message is passed to
    /// InvokeNativeMethod on the current activity's UI thread; with no current activity, the
    /// message is dropped.
    /// </summary>
    [Export]
    [JavascriptInterface]
    public void Invoke(string message)
    {
        var currentActivity = _context.GetCurrentActivity();
        currentActivity?.RunOnUiThread(() => { _mapElement.InvokeNativeMethod(message); });
    }
}
