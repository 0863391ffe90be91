/*
 * Fragment for one new-work page that places a form into its FormLayout. newInstance keeps the
 * form data in a field and stores the form's name in the arguments bundle. When the system
 * recreates the fragment through the empty constructor, the field is null, so OnCreateView looks
 * the form up by that name among the hosting NewWorkPager's NewWorkForms.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using Weltador.Mobile.MWorkOrder.Core.Forms.NewWork;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Screens.NewWork
{
    public class NewWorkFragment : Android.Support.V4.App.Fragment
    {
        private static string FORMDATA_NAME = "FormDataName";

        /// <summary>
        /// Parameterless constructor used when the system recreates the fragment; _formData then
        /// stays null until OnCreateView resolves it by name.
        /// </summary>
        public NewWorkFragment() { }

        public NewWorkFragment(NewWoFormData formData)
        {
            _formData = formData;
        }

        public static NewWorkFragment newInstance(NewWoFormData formData, string formName)
        {
            var instance = new NewWorkFragment(formData);

            var bundle = new Bundle();
            bundle.PutString(FORMDATA_NAME, formName);
            instance.Arguments = bundle;

            return instance;
        }
        NewWoFormData _formData;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates without attaching, since the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.fragment_newwork, container, false);
            var formLayout = view.FindViewById<FormLayout>(Resource.Id.formLayout);

            // The host must be a NewWorkPager, because activityForm is dereferenced directly. The
            // stored name is compared with each form in turn, null forms are skipped through ?.,
            // and the first match wins. With no match, _formData stays null and the layout gets no
            // form.
            if (_formData == null)
            {
                var activityForm = Activity as NewWorkPager;
                var formName = Arguments.GetString(FORMDATA_NAME);
                if (formName == activityForm.NewWorkForms.TaskDetailFormData?.FormName)
                {
                    _formData = activityForm.NewWorkForms.TaskDetailFormData;
                }
                else if (formName == activityForm.NewWorkForms.ObjectFormData?.FormName)
                {
                    _formData = activityForm.NewWorkForms.ObjectFormData;
                }
                else if (formName == activityForm.NewWorkForms.ContactFormData?.FormName)
                {
                    _formData = activityForm.NewWorkForms.ContactFormData;
                }
                else if (formName == activityForm.NewWorkForms.PlanningFormData?.FormName)
                {
                    _formData = activityForm.NewWorkForms.PlanningFormData;
                }
                else if (formName == activityForm.NewWorkForms.EiAllocationFormData?.FormName)
                {
                    _formData = activityForm.NewWorkForms.EiAllocationFormData;
                }
            }
            // save the underlying Forms form in the custom control
            formLayout.Form = _formData?.Form;

            return view;
        }
    }
}
