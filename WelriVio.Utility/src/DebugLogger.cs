using WelriVio.Localization;


namespace WelriVio.Utility
{
    /// <summary>
    /// Accepts messages of every type and records none of them.
    /// </summary>
    public class DebugLogger : Logger
    {
        public override void Log(string message, MessageType messageType)
        {
            try
            {
            }
            catch
            {
                //We don't care about being able to log debug information....
            }
        }
    }
}
