/*
 * File sources: Gallery (the zero default), Camera or Microphone.
 */
namespace WelriVio.UI.Services
{
    public enum FileSource
    {
        Gallery = 0,
        Camera,
        Microphone,
    }
}
