/*
 * Summary-definition controller that returns a type's detail layout and can open a designer for
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IDetailController : ISummaryDefController
    {
        SummaryDef GetDetail(Type type, string layoutName = null);
        /// <summary>
        /// Both the layout name and the example items are optional.
        /// </summary>
        Task<bool> OpenDetailDesigner(Type type, string layoutName = null, IEnumerable<object> exampleItems = null);
    }
}
