/*
 * Native map contract: calls a JavaScript function by name with arguments, and opens or closes the
 * card panel.
 */
using WelriVio.AppData.Execution;
using WelriVio.Framework.UI.Cards;

namespace WelriVio.Framework.UI.Elements.Maps
{
    public interface INativeMapElement
    {
        void InvokeJsFunction(string function, string[] args);

        void ShowCardPanel();

        void CloseCardPanel();
    }
}
