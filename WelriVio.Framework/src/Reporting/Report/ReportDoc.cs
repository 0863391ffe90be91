using System.Collections.Generic;

namespace WelriVio.Reporting.Report
{
    /// <summary>
    /// The content of a generated report, item by item.
    /// </summary>
    public sealed class ReportDoc
    {
        public List<object> Items { get; } = new List<object>();
    }

    /// <summary>
    /// An image viewer in a report: the names of its documents and its pictures.
    /// </summary>
    public sealed class ReportImageViewerItem
    {
        public string Header { get; set; }
        public List<string> Documents { get; } = new List<string>();
        public List<ReportImage> Media { get; } = new List<ReportImage>();
    }

    /// <summary>
    /// A picture embedded in a report as Base64 data.
    /// </summary>
    public sealed class ReportImage
    {
        public string Name { get; set; }
        public string Data { get; set; }
        public Metadata.Cpi.CpiImageViewerHeight Size { get; set; }
    }
}
