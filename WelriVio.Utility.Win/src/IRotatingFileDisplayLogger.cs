namespace WelriVio.Utility;

/// <summary>
/// A display logger that writes its entries to rotating log files.
/// </summary>
public interface IRotatingFileDisplayLogger : IDisplayLogger
{
}
