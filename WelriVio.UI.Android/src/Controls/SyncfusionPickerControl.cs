using Android.Content;
using Com.Syncfusion.SfPicker;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The wheel picker for a date, a time or both, its columns filled for the picker type.
    /// </summary>
    public class SyncfusionPickerControl : SfPicker
    {
        public SyncfusionPickerControl(Context context, SyncFusionPickerType pickerType) : base(context)
        {
            PickerType = pickerType;
            ItemsSource = SyncFusionPickerHelper.PopulateDateTimeCollections(pickerType);
            ColumnHeaderText = SyncFusionPickerHelper.GetHeaderText(pickerType);
        }

        public SyncFusionPickerType PickerType { get; }
    }
}
