namespace WelriVio.UI.Services
{
    /// <summary>
    /// The parts of the screens a branding profile gives a color.
    /// </summary>
    public enum BrandElement
    {
        Background,
        BrandColorPrimary,
        BrandText,
        ChannelBackground,
        ChannelText,
        DefaultIconColor,
        HeaderBackground,
        HeaderText,
        MainFormColor,
        NavigationBar,
        Process_Viewer,
        StatusInformation,
        Text,
        ToolbarBackgroundColor,
        ToolbarForegroundColor,
    }
}
