namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
  /// <summary>
  /// Determines what type of data should be shown in the Details screen of the Materials section
  /// </summary>
  public enum MaterialsDetailsTypes
  {
    /// <summary>
    /// Planned is the first member, so it is also the default.
    /// </summary>
    Planned,
    Reported
  }
}
