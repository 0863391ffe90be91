/*
 * Works out which configured workflow steps apply to the current record. A function named by the
 * workflow returns the step list, and each returned step is matched by Name to a configured step
 * and paired with a sequence number. Null means there was no such function, no returned steps or
 * no configured steps.
 */
using WelriVio.AppData;
using WelriVio.AppData.Model;
using WelriVio.Framework.Data;
using WelriVio.Metadata.Cpi;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Workflow
{
    public class Workflow
    {
        private readonly IDataHandler _data;
        private readonly ViewData _viewData;
        private readonly string _projectionName;
        private readonly CpiWorkflow _workflow;

        public Workflow(IDataHandler data, ViewData viewData, string projectionName, CpiWorkflow workflow)
        {
            _data = data;
            _viewData = viewData;
            _projectionName = projectionName;
            _workflow = workflow;
        }
        public async Task<List<KeyValuePair<int, CpiWorkflowStep>>> GetAvailableWorkflowSteps()
        {
            List<FndWorkflowStep> dynamicSteps = null;
            if (!string.IsNullOrEmpty(_workflow?.DynamicSetupFunction))
            {
                // Parameters are filled only when both the parameter map and a record exist;
                // otherwise the function gets an empty dictionary. Each value is read from the
                // record, using the map entry's value as text.
                var dict = new Dictionary<string, object>();
                if (_workflow.DynamicSetupParams != null)
                {
                    if (_viewData?.Record != null)
                    {
                        foreach (var item in _workflow.DynamicSetupParams)
                        {
                            dict.Add(item.Key, _viewData.Record.ReadParamValue(item.Value?.ToString()));
                        }
                    }
                }
                var dynamicStepsResult = (await _data.PerformFunctionAsync(_projectionName, _workflow.DynamicSetupFunction, dict)).Value as IList;

                if (dynamicStepsResult != null)
                {
                    // Cast throws if any returned item is not an FndWorkflowStep.
                    dynamicSteps = dynamicStepsResult.Cast<FndWorkflowStep>().ToList();
                }
            }
            if (dynamicSteps != null && dynamicSteps.Any())
            {
                if (_workflow?.Steps != null && _workflow.Steps.Any())
                {
                    int count = 1; // Maintain proper count even if a step is missing in the configuration
                    var steps = new List<KeyValuePair<int, CpiWorkflowStep>>();
                    // Output keeps the function's order and skips steps with no configured match.
                    // A missing Sequence falls back to the count, which advances only on a match:
                    // for A (no sequence), B (5) and C (no sequence), the keys are 1, 5 and 3.
                    foreach (var item in dynamicSteps)
                    {
                        var step = _workflow.Steps.Where(x => x.Name == item.Name).FirstOrDefault();
                        if (step != null)
                        {
                            steps.Add(new KeyValuePair<int, CpiWorkflowStep>((int)(item.Sequence ?? count), step));
                            count++;
                        }
                    }
                    return steps;
                }
            }
            return null;
        }
    }
}
