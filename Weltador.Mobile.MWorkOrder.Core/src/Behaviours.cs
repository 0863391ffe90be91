namespace Weltador.Mobile.MWorkOrder.Core
{
    using WelriVio.Utility;

    /// <summary>
    /// This class contains various behaviours.
    /// These behaviours are based on attributes like
    /// operating systen or app start status.
    /// </summary>
    public static class Behaviours
    {
        /// <summary>
        /// Every flag here is computed once, when this class is first used. Later changes to
        /// DeviceInfo.OperatingSystem are not seen.
        /// </summary>
        public static readonly bool StartFormAsNewOnSave = DeviceInfo.OperatingSystem == OperatingSystem.Android ||
                                                           DeviceInfo.OperatingSystem == OperatingSystem.iOS;
        
        // iOS and WinPhone might do this in the future.
        public static readonly bool ClickableActionsOnTextFields =
            DeviceInfo.OperatingSystem == OperatingSystem.Android;

        /// Document selection fields are not added to touch forms on Windows.
        public static readonly bool ShowDocumentSelectionFields = (DeviceInfo.OperatingSystem != OperatingSystem.Windows);

        /// We don't ask the operator to issue a POReceipt overview if the OS is Windows Store or Windows Phone
        public static readonly bool AskToIssuePoReceipt = (DeviceInfo.OperatingSystem != OperatingSystem.Windows);

        /// All parent objects of current object are displayed on Android and iOS
        public static readonly bool DoesObjectDetailFormShowParentObjects = DeviceInfo.OperatingSystem == OperatingSystem.Android ||
                                                                            DeviceInfo.OperatingSystem == OperatingSystem.iOS;

        /// We don't show notification toast for windows.
        /// https://technet.microsoft.com/fb2a7874-4e18-4b7c-b4d2-a17a4204a3fb#ID4EELAB
        /// and https://msdn.microsoft.com/library/windows/apps/xaml/hh972904#ID4EMBBE
        public static readonly bool ShowToastMessages = (DeviceInfo.OperatingSystem == OperatingSystem.Android);

        /// Historical workOrders are always showed on the 'My workOrders' screen
        public static readonly bool ShowHistorialWorkOrders = true;

        /// <summary>
        /// Same condition as StartFormAsNewOnSave. Each flag must be edited separately to diverge.
        /// </summary>
        public static readonly bool ShowCancelTaskStep = DeviceInfo.OperatingSystem == OperatingSystem.Android ||
                                                         DeviceInfo.OperatingSystem == OperatingSystem.iOS;

        ///WindowsSpecific
        public static readonly bool ForWindowsOSSpecific= DeviceInfo.OperatingSystem == OperatingSystem.Windows;
        public static readonly bool ShowEditTimeReports = DeviceInfo.OperatingSystem == OperatingSystem.Android ||
                                                          DeviceInfo.OperatingSystem == OperatingSystem.iOS;
        
        /// <summary>
        /// Same condition as ShowEditTimeReports and ShowCancelTaskStep.
        /// </summary>
        public static readonly bool ForAndriodAndiOS = DeviceInfo.OperatingSystem == OperatingSystem.Android ||
                                                       DeviceInfo.OperatingSystem == OperatingSystem.iOS;

        /// <summary>
        /// iOS only, unlike the Android-and-iOS flags above.
        /// </summary>
        public static readonly bool ShowTaskStepChangeStatus = DeviceInfo.OperatingSystem == OperatingSystem.iOS;   
    }
}
