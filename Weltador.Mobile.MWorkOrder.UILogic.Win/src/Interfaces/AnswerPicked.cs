/*
 * Event delegate for a picked answer, carrying plain EventArgs.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public delegate void AnswerPicked(object sender, EventArgs e);
}
