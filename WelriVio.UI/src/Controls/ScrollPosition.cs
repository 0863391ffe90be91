namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Represents a scroll position, either by index and offset or by key.
    /// </summary>
    public sealed class ScrollPosition
    {
        public int ScrollIndex { get; }

        public int ScrollOffset { get; }

        public string ScrollKey { get; }

        public ScrollPosition(int scrollIndex, int scrollOffset)
        {
            ScrollIndex = scrollIndex;
            ScrollOffset = scrollOffset;
        }

        public ScrollPosition(string scrollKey)
        {
            ScrollKey = scrollKey;
        }
    }
}
