/*
 * Distance choices: All, plus named steps from One to OneHundred.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public enum Distance
    {
        All,
        One,
        Five,
        Ten,
        Twenty,
        Thirty,
        Fifty,
        OneHundred
    }
}
