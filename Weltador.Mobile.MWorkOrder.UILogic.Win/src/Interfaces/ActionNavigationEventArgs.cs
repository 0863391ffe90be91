/*
 * Carries an action parameter and a page type for navigation. It does not derive from EventArgs.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public sealed class ActionNavigationEventArgs
    {
        public object ActionParameter { get; set; }

        public Type SourcePageType { get; set; }
    }
}
