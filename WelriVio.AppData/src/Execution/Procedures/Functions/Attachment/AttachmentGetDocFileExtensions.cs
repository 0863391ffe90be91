/*
 * Returns the file extensions of EDM applications whose DocumentType is "ORIGINAL" or "VIEW", each
 * with a leading dot and joined by commas. For example, "pdf" and "docx" give ".pdf,.docx".
 * Duplicates are kept, and no matching rows give an empty string.
 */
using WelriVio.Metadata.Cpi;
using System;
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
    internal sealed class AttachmentGetDocFileExtensions : AttachmentFunction
    {
        public const string FunctionName = "GetDocFileExtensions";

        public AttachmentGetDocFileExtensions()
            : base(FunctionName, 0)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            string[] extensions = context.DbDataContext.EdmApplications
                .Where(x => x.DocumentType == "ORIGINAL" || x.DocumentType == "VIEW")
                .Select(x => "." + x.FileExtention)
                .ToArray();
            return string.Join(",", extensions);
        }
    }
}
