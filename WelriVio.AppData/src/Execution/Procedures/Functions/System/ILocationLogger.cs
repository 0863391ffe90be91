namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    /// <summary>
    /// Records the device's current location with a note.
    /// </summary>
    public interface ILocationLogger
    {
        void LogLocation(string info);
    }
}
