/*
 * Builds a planning form over a task row's three date fields, Earliest Start, Latest Start and
 * Latest Finish, each set non-editable and laid out one per row, and checks their order when
 * validating. The three Field references captured during setup are reused by OnValidate to mark
 * and focus fields, so setup must run first. Saving through this class throws.
 */
using System;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
    public class NewWoPlanningFormData : NewWoFormData
    {
        private const string NewWoPlanningFormName = "NewWorkOrderPlanning";
        private JtTaskRow _jtTask;
        private readonly IUiController _uiController;
        private Field _earliestStart;
        private Field _latestFinish;
        private Field _latestStart;


        public JtTaskRow JtTask
        {
            get { return _jtTask; }
            set { SetProperty(ref _jtTask, value); }
        }

        public NewWoPlanningFormData(IRoamingProfile roamingProfile, IUiController uiController) : base(NewWoPlanningFormName, roamingProfile, Resources.Planning)
        {
            // OnSetupForm reads _uiController, so it is assigned before SetupForm is called.
            _uiController = uiController;
            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var pathBuilder = _uiController.CreateFormBuilder(this, NewWoPlanningFormName);
            pathBuilder.AddRowFields<JtTaskRow>(x => x.JtTask, false);
            pathBuilder.SetFieldEditability(pathBuilder.Path<DateTime?>(x => x.JtTask.EarliestStart), FieldEditability.Never);
            pathBuilder.SetFieldEditability(pathBuilder.Path<DateTime?>(x => x.JtTask.LatestStart), FieldEditability.Never);
            pathBuilder.SetFieldEditability(pathBuilder.Path<DateTime?>(x => x.JtTask.LatestFinish), FieldEditability.Never);
            // Kept so OnValidate can mark, name and focus these fields without rebuilding their
            // paths.
            _earliestStart = pathBuilder.GetField(pathBuilder.Path<DateTime?>(x => x.JtTask.EarliestStart));
            _latestStart = pathBuilder.GetField(pathBuilder.Path<DateTime?>(x => x.JtTask.LatestStart));
            _latestFinish = pathBuilder.GetField(pathBuilder.Path<DateTime?>(x => x.JtTask.LatestFinish));

            pathBuilder.SetLayout(new[] {
                new[] { pathBuilder.Path<DateTime?>(x => x.JtTask.EarliestStart) },
                new[] { pathBuilder.Path<DateTime?>(x => x.JtTask.LatestStart) },
                new[] { pathBuilder.Path<DateTime?>(x => x.JtTask.LatestFinish) }
            });
            return pathBuilder.Form;
        }

        protected override bool OnValidate()
        {
            // Clears errors from an earlier run so that only the current failures remain.
            Form.ClearValidation();

            var valid = true;
            if (!Form.ValidateRequiredFields())
            {
                valid = false;
            }

            // Equal start dates fail here, while the later checks allow equality; with DateTime? a
            // null on either side makes the comparison false, so that check raises no error.
            if (JtTask.LatestStart <= JtTask.EarliestStart)
            {
                Form.SetFieldInvalid(_latestStart, string.Format(Resources.MustBeGreaterThan, _latestStart.Name, _earliestStart.Name));
                Form.FocusOnField(_latestStart);
                valid = false;
            }

            // All checks run even after a failure, so several can be marked at once and focus ends
            // on the last failing field. For example, starts 10:00 and 09:00 with finish 08:00
            // fail all three checks.
            if (JtTask.LatestFinish < JtTask.EarliestStart)
            {
                Form.SetFieldInvalid(_earliestStart, string.Format(Resources.MustBeGreaterThan, _latestFinish.Name, _earliestStart.Name));
                Form.FocusOnField(_earliestStart);
                valid = false;
            }

            if (JtTask.LatestFinish < JtTask.LatestStart)
            {
                Form.SetFieldInvalid(_latestStart, string.Format(Resources.MustBeGreaterThan, _latestFinish.Name, _latestStart.Name));
                Form.FocusOnField(_latestStart);
                valid = false;
            }
            return valid;
        }

        protected override void OnSaveChanges()
        {
            // Any call ends in InvalidOperationException.
            throw new InvalidOperationException();
        }
    }
}
