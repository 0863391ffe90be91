/*
 * Creates an element from element content for a projection. It also builds an offline warning
 * element from lists of command groups and element content.
 */
using WelriVio.Framework.UI.Cards;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using System.Collections.Generic;
using WelriVio.Framework.Execution.Commands;

namespace WelriVio.Framework.UI.Elements
{
    public interface IElementCreator
    {
        ElementBase CreateElement(string projectionName, CpiElementContent elementContent);
        ElementBase CreateOfflineWarningElement(string projectionName, IReadOnlyList<CpiCommandGroup> commandGroups, IReadOnlyList<CpiElementContent> elementContent);
    }
}
