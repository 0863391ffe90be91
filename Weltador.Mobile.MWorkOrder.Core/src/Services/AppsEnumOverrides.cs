namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    /// <summary>
    /// Carries the enumeration server-name overrides (EnumServerNaming, EnumServerValue) for the
    /// application's data model; enumerations without one here use their own ServerNaming or
    /// ServerValue attributes, else upper case with underscores.
    /// </summary>
    public static class AppsEnumOverrides
    {
    }
}
