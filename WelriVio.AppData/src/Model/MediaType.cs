namespace WelriVio.AppData.Model
{
    /// <summary>
    /// The kind of a media item; binary files are not downloaded as pictures.
    /// </summary>
    public enum MediaType
    {
        Image,
        Video,
        Audio,
        BinaryFile
    }
}
