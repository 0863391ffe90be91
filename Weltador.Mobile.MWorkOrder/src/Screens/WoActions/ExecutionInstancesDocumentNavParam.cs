/*
 * Navigation parameter wrapping an ExecutionInstancesNavParam with a CanAdd flag for the receiving
 * screen.
 */
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    public class ExecutionInstancesDocumentNavParam : NavigationParameter<ExecutionInstancesDocumentNavParam>
    {
        public ExecutionInstancesNavParam ExecutionInstancesNavParam { get; set; }
        public bool CanAdd { get; set; }
    }
}
