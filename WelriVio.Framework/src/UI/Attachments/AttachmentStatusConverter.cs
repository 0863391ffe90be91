/*
 * One-way binding converter that turns an AttachmentStatus value, or a string holding one of its
 * names, into localized text; any other value passes through unchanged.
 */
using System;
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Attachments
{
    internal class AttachmentStatusConverter : IBindValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is string strVal && Enum.TryParse(strVal, out AttachmentStatus f))
            {
                return f.ToLocalisedString();
            }
            else if (value is AttachmentStatus status)
            {
                return status.ToLocalisedString();
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // ConvertBack throws, so bindings that use this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
