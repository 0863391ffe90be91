/*
 * Gives summary definitions per type and optional layout name, updates a variant for an
 * orientation, and opens a designer that returns a bool task. IsDesignerAllowed reports whether
 * the designer may be used.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace WelriVio.UI.Summaries
{
    public interface ISummaryDefController
    {
        SummaryDef GetSummaryDef( Type type, string layoutName = null );
        void UpdateSummaryDefVariant( Type type, string layoutName = null, Orientation? desiredOrientation = null );
        Task<bool> OpenSummaryDefDesigner( Type type, string layoutName = null, IEnumerable<object> exampleItems = null );
        bool IsDesignerAllowed { get; }
    }
}
