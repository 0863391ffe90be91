/*
 * Button results: Positive (the zero default), Negative or Neutral.
 */
namespace WelriVio.UI.Services
{
    public enum CustomButtonsResult
    {
        Positive = 0,
        Negative,
        Neutral,
    }
}
