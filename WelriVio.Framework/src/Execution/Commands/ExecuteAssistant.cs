/*
 * Opens an assistant named by a command as a modal dialog and moves values between the calling
 * page and the assistant's record. ExecuteAsync looks up the assistant, resolves a static or
 * dynamic page, creates a new record for the assistant's entity, fills it from the inputs, shows
 * the modal, and copies outputs back when the result is not a cancel. Inputs and outputs accept
 * two shapes: a JSON object of pairs, or a JSON array matched by position to the declared names.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.DynamicAssistants;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Newtonsoft.Json.Linq;

namespace WelriVio.Framework.Execution.Commands
{
    internal class ExecuteAssistant
    {
        private readonly IResolver _resolver;
        private readonly INavigator _navigator;
        private readonly IAssistantDialogService _assistantDialogService;

        public ExecuteAssistant(IResolver resolver, INavigator navigator, IAssistantDialogService assistantDialogService)
        {
            _resolver = resolver;
            _navigator = navigator;
            _assistantDialogService = assistantDialogService;
        }

        /// <summary>
        /// Process execution of an asistant found in a command of a projection.
        /// </summary>
        /// <param name="context">Context on the page where the command is executed.</param>
        /// <param name="args">Parameters received on the page with the assistant.</param>
        /// <returns>Returns the execution result of the assistant.</returns>
        public async Task<ExecuteResult> ExecuteAsync(CommandContext context, CpiAssistantCallArgs args)
        {
            // The lookup scope falls back from the explicit client to the explicit projection,
            // then to the calling page's projection. The same value is used to create the record
            // and to load the page.
            string clientOrProjection = args.Client ?? args.Projection ?? context.ProjectionName;
            CpiAssistant assistant = context.Metadata.FindAssistant(clientOrProjection, args.Name);
            if (assistant == null)
            {
                throw new InvalidOperationException("Could not open assistant " + args.Name);
            }
            // The result stays None if the page does not load as a modal, and then no output is
            // applied.
            ExecuteResult result = ExecuteResult.None;

            // Both branches run the same steps and differ only in which page type is resolved.
            if (!assistant.IsDynamic)
            {
                // Open assistant page
                var page = _resolver.Resolve<AssistantPage>();

                // Create a new record
                var recordReply = await page.Data.DefaultViewData.Record.LoadNewRecordAsync(clientOrProjection, assistant.Entity, "");
                // The reply is checked before any input is written into the new record.
                recordReply.CheckFailure();

                // Load Input
                ProcessInput(context, assistant, args.Input, page.Data.DefaultViewData.Record);

                // Load assistant metadata
                if (await page.LoadAssistantAsModal(clientOrProjection, assistant))
                {
                    // Show assistant as Modal
                    result = await _assistantDialogService.RunAsModalAsync(page);

                    // A cancelled dialog leaves the caller's values untouched.
                    if (result != null && !result.Is(ExecuteResult.Cancel))
                    {
                        // Load Output
                        ProcessOutput(context, assistant, args.Output, page.Data.DefaultViewData.Record);
                    }
                }
            }
            else
            {
                // Open Dynamic assistant page
                var page = _resolver.Resolve<DynamicAssistantPage>();

                // Create a new record
                var recordReply = await page.Data.DefaultViewData.Record.LoadNewRecordAsync(clientOrProjection, assistant.Entity, "");
                recordReply.CheckFailure();

                // Load Input
                ProcessInput(context, assistant, args.Input, page.Data.DefaultViewData.Record);

                // Load assistant metadata
                if (await page.LoadAssistantAsModal(clientOrProjection, assistant))
                {
                    // Show assistant as Modal
                    result = await _assistantDialogService.RunAsModalAsync(page);

                    if (result != null && !result.Is(ExecuteResult.Cancel))
                    {
                        // Load Output
                        ProcessOutput(context, assistant, args.Output, page.Data.DefaultViewData.Record);
                    }
                }
            }

            return result;
        }

        private void ProcessInput(CommandContext context, CpiAssistant assistant, object input, RecordData record)
        {
            if (input != null)
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                // The object form already maps assistant field names to values and is converted to
                // strings as it is.
                if (input is JObject jObject)
                {
                    values = jObject.ToObject<Dictionary<string, string>>();
                }
                else if ((input is JArray jArray) && (assistant.Input != null))
                {
                    // The array form is positional: entry i names a caller parameter whose value
                    // goes to the assistant's i-th input. For example, Input ["OrderNo"] with
                    // array ["Id"] stores the caller's Id value under OrderNo. The loop length
                    // comes from the declared inputs, not from the array.
                    for (int i = 0; i < assistant.Input.Length; i++)
                    {
                        string paramName = jArray[i].ToString();
                        // Blank entries and parameters the context cannot resolve are skipped
                        // instead of failing.
                        if (!string.IsNullOrEmpty(paramName) && context.TryGetParamValue(paramName, out object paramValue))
                        {
                            values.Add(assistant.Input[i], ObjectConverter.ToString(paramValue));
                        }
                    }
                }
                else
                {
                    // Any other shape is rejected, including an array when the assistant declares
                    // no inputs.
                    throw new InvalidOperationException("Inputs for assistant " + assistant.Name + " are in the wrong format");
                }
                // Writes the collected values into the assistant's new record. A null input skips
                // this step.
                context.ReadParamsInto(values, record);
            }
        }

        private void ProcessOutput(CommandContext context, CpiAssistant assistant, object output, RecordData record)
        {
            if (output != null)
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                if (output is JObject jObject)
                {
                    values = jObject.ToObject<Dictionary<string, string>>();
                }
                else if ((output is JArray jArray) && (assistant.Output != null))
                {
                    for (int i = 0; i < assistant.Output.Length; i++)
                    {
                        string paramName = jArray[i].ToString();
                        if (!string.IsNullOrEmpty(paramName))
                        {
                            // The output mapping runs the other way: the array entry names the
                            // caller-side target, and the value is an expression naming the
                            // assistant field. For example, Output ["Total"] with array ["Sum"]
                            // gives Sum = "${Total}".
                            values.Add(paramName, "${" + assistant.Output[i] + "}");
                        }
                    }
                }
                else
                {
                    throw new InvalidOperationException("Outputs for assistant " + assistant.Name + " are in the wrong format");
                }
                // Hands the pairs to the context together with the assistant's record, which still
                // holds the values from the dialog.
                context.Assign(values, record);
            }
        }
    }

}
