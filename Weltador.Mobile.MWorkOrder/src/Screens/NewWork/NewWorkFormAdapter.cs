/*
 * Pager adapter that supplies the new-work form pages and keeps its page list in step with the
 * shared NewWorkForms object. The constructor fixes the page order from the new-work type. After
 * that, a change to the allocation form reported through PropertyChanged appends or removes that
 * page and tells the pager to refresh. Each page is a fragment built from the form at its
 * position.
 */
using System.ComponentModel;
using Android.Support.V4.App;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using Weltador.Mobile.MWorkOrder.Core.Forms.NewWork;
using System.Collections.Generic;
using static Weltador.Mobile.MWorkOrder.Data.NavParams.NewWorkNavParam;

namespace Weltador.Mobile.MWorkOrder.Screens.NewWork
{
    public class NewWorkFormAdapter : FragmentPagerAdapter
    {
        private NewWorkForms _newWorkForms;
        /// <summary>
        /// The ordered pages, where the list index equals the pager position.
        /// </summary>
        private List<NewWoFormData> _formList;
        /// <summary>
        /// Remembers which allocation form was appended, so it can still be removed once the
        /// property has already become null.
        /// </summary>
        private NewWoFormData _addedEiAllocationFormData;

        public NewWorkFormAdapter(FragmentManager fm, NewWorkForms newWorkForms) : base(fm)
        {
            _newWorkForms = newWorkForms;
            _newWorkForms.PropertyChanged += NewWorkForms_PropertyChanged;
            _formList = new List<NewWoFormData>();
            // Coming from an execution instance shows only the allocation page. Otherwise there
            // are four fixed pages, plus the allocation page when it already exists.
            if (newWorkForms.NewWorkType == NewWorkType.FromExecutionInstance)
            {
                _formList.Add(_newWorkForms.EiAllocationFormData);
            }
            else
            {
                _formList.AddRange(new NewWoFormData[]
                {
                _newWorkForms.TaskDetailFormData,
                _newWorkForms.ObjectFormData,
                _newWorkForms.ContactFormData,
                _newWorkForms.PlanningFormData,
                });
                if (_newWorkForms.EiAllocationFormData != null)
                {
                    _formList.Add(_newWorkForms.EiAllocationFormData);
                    _addedEiAllocationFormData = _newWorkForms.EiAllocationFormData;
                }
            }
        }

        private void NewWorkForms_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(_newWorkForms.EiAllocationFormData))
            {
                if (_newWorkForms.EiAllocationFormData != null)
                {
                    _formList.Add(_newWorkForms.EiAllocationFormData);
                }
                else
                {
                    // Remove needs the old instance here, because EiAllocationFormData already
                    // holds the new null value.
                    _formList.Remove(_addedEiAllocationFormData);
                }
                _addedEiAllocationFormData = _newWorkForms.EiAllocationFormData;
                NotifyDataSetChanged();
            }
        }

        public override int Count
        {
            get
            {
                return _formList.Count;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // The form name goes along with the form so a recreated fragment, which lacks the
            // reference, can find its form again.
            return NewWorkFragment.newInstance(_formList[position], _formList[position].FormName);
        }

        public NewWoFormData FormDataInPosition(int position)
        {
            return _formList[position];
        }
    }
}
