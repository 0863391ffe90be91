/*
 * Plain EventArgs delegate behind the GoToEnd and GoToEndAndSelect events.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public delegate void GotToEndEventHandler(object sender, EventArgs e);
}
