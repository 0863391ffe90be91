namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The modules an object's commissioning can show.
    /// </summary>
    public enum RelatedModuleOption
    {
        PropertyControl,
        CounterReading,
        Measurements
    }
}
