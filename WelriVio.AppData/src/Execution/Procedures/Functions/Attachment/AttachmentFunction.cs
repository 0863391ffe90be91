/*
 * Base class for the attachment functions. It places each one in the "Attachment" function
 * namespace and passes on its name and argument count, so one name can be registered once for each
 * count.
 */
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
    internal abstract class AttachmentFunction : FwFunction
    {
        public const string FunctionNamespace = "Attachment";

        public AttachmentFunction(string name, int argCount)
            : base(AttachmentFunction.FunctionNamespace, name, argCount)
        {
        }
    }
}
