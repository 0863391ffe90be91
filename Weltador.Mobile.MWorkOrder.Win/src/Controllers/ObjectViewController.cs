/*
 * Maps each object action type to a newly built detail view control. Every call creates a fresh
 * instance, so the controls it returns share no state with each other.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Win.Views.TaskActions;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
    public class ObjectViewController : IObjectViewController
    {
        public UserControl GetObjectControl(ObjectActionType type)
        {
            switch (type)
            {
                case ObjectActionType.Measurements:
                    return new Measurement();
                case ObjectActionType.Spares:
                    return new ObjectSpares();
                case ObjectActionType.TechnicalData:
                    return new ObjectTechnicalData();
                case ObjectActionType.TypeDesignation:
                    return new ObjectTypeDesignation();
                case ObjectActionType.Structure:
                    return new ObjectStructure();
                case ObjectActionType.Questionnaires:
                    return new ObjectQuestionnaire();
                // Any action type without a case above gets an empty UserControl instead of an
                // exception. The caller then shows a blank area rather than failing.
                default:
                    return new UserControl();
            }
        }
    }
}
