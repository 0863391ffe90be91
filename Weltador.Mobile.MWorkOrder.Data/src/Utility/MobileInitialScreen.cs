namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
  /// <summary>
  /// Chooses the screen shown at startup; Home is the first member and so the default.
  /// </summary>
  public enum MobileInitialScreen
  {
    Home,
    /// <summary>
    /// WorkOrders opens the work order list directly.
    /// </summary>
    WorkOrders,
    /// <summary>
    /// The Home screen under the name of its activity (the app's start tests this name).
    /// </summary>
    TabbedHomeScreen = Home
  }
}
