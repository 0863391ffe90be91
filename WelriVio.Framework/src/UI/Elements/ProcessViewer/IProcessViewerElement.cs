/*
 * Contract for a process viewer element, with one call that loads all of its content.
 */
using WelriVio.Data;
using WelriVio.Framework.UI.Cards;
using WelriVio.Metadata;
using WelriVio.Framework.Data;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Elements.ProcessViewer
{
    public interface IProcessViewerElement
    {
        void LoadAllContent();
    }
}
