namespace WelriVio.UI.Data
{
    /// <summary>
    /// Which buttons an editable view shows.
    /// </summary>
    public enum EditModeState
    {
        NotEditing = 0, // When this is NOT in edit mode.
        SaveCancel, // When this has Save and Cancel
        Done, // When this has Done
    }
}
