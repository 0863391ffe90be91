/*
 * Delegate for the Changed event, carrying the question in PrevousQuestionEventArgs.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public delegate void ChangedEventHandler(object sender, PrevousQuestionEventArgs e);
}
