/*
 * Creates a typed form builder for a data context and form name.
 */
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IFormController
    {
        FormBuilder<T> CreateFormBuilder<T>(T dataContext, string formName);
    }
}
