namespace WelriVio.Localization {
    using System.Reflection;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public Strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WelriVio.Localization.Strings", typeof(Strings).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }

        public static string Accept {
            get {
                return ResourceManager.GetString("Accept", resourceCulture);
            }
        }

        public static string Actions {
            get {
                return ResourceManager.GetString("Actions", resourceCulture);
            }
        }

        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        public static string AddNew {
            get {
                return ResourceManager.GetString("AddNew", resourceCulture);
            }
        }

        public static string AddNewItem {
            get {
                return ResourceManager.GetString("AddNewItem", resourceCulture);
            }
        }

        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        public static string AppConfigurationChangedMessage {
            get {
                return ResourceManager.GetString("AppConfigurationChangedMessage", resourceCulture);
            }
        }

        public static string Attachments {
            get {
                return ResourceManager.GetString("Attachments", resourceCulture);
            }
        }

        public static string AutoIncrementNotSolePrimaryKey {
            get {
                return ResourceManager.GetString("AutoIncrementNotSolePrimaryKey", resourceCulture);
            }
        }

        public static string BeginTransactionError {
            get {
                return ResourceManager.GetString("BeginTransactionError", resourceCulture);
            }
        }

        public static string BindParameterError {
            get {
                return ResourceManager.GetString("BindParameterError", resourceCulture);
            }
        }

        public static string CallFailed {
            get {
                return ResourceManager.GetString("CallFailed", resourceCulture);
            }
        }

        public static string CallingEllipsis {
            get {
                return ResourceManager.GetString("CallingEllipsis", resourceCulture);
            }
        }

        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }

        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        public static string ColumnTypeMismatch {
            get {
                return ResourceManager.GetString("ColumnTypeMismatch", resourceCulture);
            }
        }

        public static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }

        public static string CommandFunctionError {
            get {
                return ResourceManager.GetString("CommandFunctionError", resourceCulture);
            }
        }

        public static string CommitTransactionError {
            get {
                return ResourceManager.GetString("CommitTransactionError", resourceCulture);
            }
        }

        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }

        public static string Contacts {
            get {
                return ResourceManager.GetString("Contacts", resourceCulture);
            }
        }

        public static string CouldNotLoadCallHistory {
            get {
                return ResourceManager.GetString("CouldNotLoadCallHistory", resourceCulture);
            }
        }

        public static string CreateDatabaseError {
            get {
                return ResourceManager.GetString("CreateDatabaseError", resourceCulture);
            }
        }

        public static string CreateDbProviderFactoryError {
            get {
                return ResourceManager.GetString("CreateDbProviderFactoryError", resourceCulture);
            }
        }

        public static string DataSourceHelperAlreadyInstantiated {
            get {
                return ResourceManager.GetString("DataSourceHelperAlreadyInstantiated", resourceCulture);
            }
        }

        public static string DataSourceHelperNotInstantiated {
            get {
                return ResourceManager.GetString("DataSourceHelperNotInstantiated", resourceCulture);
            }
        }

        public static string DataTransferFailed {
            get {
                return ResourceManager.GetString("DataTransferFailed", resourceCulture);
            }
        }

        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }

        public static string DbProviderFactoryWrongType {
            get {
                return ResourceManager.GetString("DbProviderFactoryWrongType", resourceCulture);
            }
        }

        public static string Deactivate {
            get {
                return ResourceManager.GetString("Deactivate", resourceCulture);
            }
        }

        public static string DebugString {
            get {
                return ResourceManager.GetString("DebugString", resourceCulture);
            }
        }

        public static string Decline {
            get {
                return ResourceManager.GetString("Decline", resourceCulture);
            }
        }

        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }

        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }

        public static string DeviceDeactivated {
            get {
                return ResourceManager.GetString("DeviceDeactivated", resourceCulture);
            }
        }

        public static string DeviceMustBeReinitialized {
            get {
                return ResourceManager.GetString("DeviceMustBeReinitialized", resourceCulture);
            }
        }

        public static string DeviceOfflineFeaturesUnavailable {
            get {
                return ResourceManager.GetString("DeviceOfflineFeaturesUnavailable", resourceCulture);
            }
        }

        public static string DocumentUploadFailing {
            get {
                return ResourceManager.GetString("DocumentUploadFailing", resourceCulture);
            }
        }

        public static string DocumentUploadWaiting {
            get {
                return ResourceManager.GetString("DocumentUploadWaiting", resourceCulture);
            }
        }

        public static string DocumentUploadsFailing {
            get {
                return ResourceManager.GetString("DocumentUploadsFailing", resourceCulture);
            }
        }

        public static string DocumentUploadsWaiting {
            get {
                return ResourceManager.GetString("DocumentUploadsWaiting", resourceCulture);
            }
        }

        public static string Documents {
            get {
                return ResourceManager.GetString("Documents", resourceCulture);
            }
        }

        public static string DocumentsCount {
            get {
                return ResourceManager.GetString("DocumentsCount", resourceCulture);
            }
        }

        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }

        public static string DownloadingDocuments {
            get {
                return ResourceManager.GetString("DownloadingDocuments", resourceCulture);
            }
        }

        public static string DownloadingMedia {
            get {
                return ResourceManager.GetString("DownloadingMedia", resourceCulture);
            }
        }

        public static string DropDatabaseError {
            get {
                return ResourceManager.GetString("DropDatabaseError", resourceCulture);
            }
        }

        public static string EditTransaction {
            get {
                return ResourceManager.GetString("EditTransaction", resourceCulture);
            }
        }

        public static string EmbeddedMappingIsDisabledOnThisPlatform {
            get {
                return ResourceManager.GetString("EmbeddedMappingIsDisabledOnThisPlatform", resourceCulture);
            }
        }

        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        public static string ErrorString {
            get {
                return ResourceManager.GetString("ErrorString", resourceCulture);
            }
        }

        public static string ExceptionDetails {
            get {
                return ResourceManager.GetString("ExceptionDetails", resourceCulture);
            }
        }

        public static string ExecuteNonQueryError {
            get {
                return ResourceManager.GetString("ExecuteNonQueryError", resourceCulture);
            }
        }

        public static string ExecuteReaderError {
            get {
                return ResourceManager.GetString("ExecuteReaderError", resourceCulture);
            }
        }

        public static string ExecuteScalarError {
            get {
                return ResourceManager.GetString("ExecuteScalarError", resourceCulture);
            }
        }

        public static string ExitFullscreen {
            get {
                return ResourceManager.GetString("ExitFullscreen", resourceCulture);
            }
        }

        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }

        public static string FailedMessage {
            get {
                return ResourceManager.GetString("FailedMessage", resourceCulture);
            }
        }

        public static string Favorite {
            get {
                return ResourceManager.GetString("Favorite", resourceCulture);
            }
        }

        public static string Favorites {
            get {
                return ResourceManager.GetString("Favorites", resourceCulture);
            }
        }

        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }

        public static string ForInternalUseOnly {
            get {
                return ResourceManager.GetString("ForInternalUseOnly", resourceCulture);
            }
        }

        public static string Forget {
            get {
                return ResourceManager.GetString("Forget", resourceCulture);
            }
        }

        public static string Fullscreen {
            get {
                return ResourceManager.GetString("Fullscreen", resourceCulture);
            }
        }

        public static string GeneralError {
            get {
                return ResourceManager.GetString("GeneralError", resourceCulture);
            }
        }

        public static string GetDbStatusError {
            get {
                return ResourceManager.GetString("GetDbStatusError", resourceCulture);
            }
        }

        public static string Hour {
            get {
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }

        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }

        public static string IncomingCall {
            get {
                return ResourceManager.GetString("IncomingCall", resourceCulture);
            }
        }

        public static string InformationString {
            get {
                return ResourceManager.GetString("InformationString", resourceCulture);
            }
        }

        public static string InitInProgress {
            get {
                return ResourceManager.GetString("InitInProgress", resourceCulture);
            }
        }

        public static string Initialize {
            get {
                return ResourceManager.GetString("Initialize", resourceCulture);
            }
        }

        public static string InvalidAutoIncrement {
            get {
                return ResourceManager.GetString("InvalidAutoIncrement", resourceCulture);
            }
        }

        public static string InvalidColumnType {
            get {
                return ResourceManager.GetString("InvalidColumnType", resourceCulture);
            }
        }

        public static string InvalidColumnsForIndex {
            get {
                return ResourceManager.GetString("InvalidColumnsForIndex", resourceCulture);
            }
        }

        public static string InvalidEnumType {
            get {
                return ResourceManager.GetString("InvalidEnumType", resourceCulture);
            }
        }

        public static string InvalidMessageType {
            get {
                return ResourceManager.GetString("InvalidMessageType", resourceCulture);
            }
        }

        public static string InvalidPrimaryKey {
            get {
                return ResourceManager.GetString("InvalidPrimaryKey", resourceCulture);
            }
        }

        public static string InvalidRowType {
            get {
                return ResourceManager.GetString("InvalidRowType", resourceCulture);
            }
        }

        public static string InvalidServerValue {
            get {
                return ResourceManager.GetString("InvalidServerValue", resourceCulture);
            }
        }

        public static string KeyRequiresValueError {
            get {
                return ResourceManager.GetString("KeyRequiresValueError", resourceCulture);
            }
        }

        public static string KeywordSearch {
            get {
                return ResourceManager.GetString("KeywordSearch", resourceCulture);
            }
        }

        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }

        public static string Later {
            get {
                return ResourceManager.GetString("Later", resourceCulture);
            }
        }

        public static string LoadDbProviderFactoryAssemblyError {
            get {
                return ResourceManager.GetString("LoadDbProviderFactoryAssemblyError", resourceCulture);
            }
        }

        public static string LoadingEllipsis {
            get {
                return ResourceManager.GetString("LoadingEllipsis", resourceCulture);
            }
        }

        public static string LogFileError {
            get {
                return ResourceManager.GetString("LogFileError", resourceCulture);
            }
        }

        public static string LogFileFormat {
            get {
                return ResourceManager.GetString("LogFileFormat", resourceCulture);
            }
        }

        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }

        public static string LoginAgain {
            get {
                return ResourceManager.GetString("LoginAgain", resourceCulture);
            }
        }

        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }

        public static string MaskedEditLetterError {
            get {
                return ResourceManager.GetString("MaskedEditLetterError", resourceCulture);
            }
        }

        public static string MaskedEditNumberError {
            get {
                return ResourceManager.GetString("MaskedEditNumberError", resourceCulture);
            }
        }

        public static string MaskedEditReservedError {
            get {
                return ResourceManager.GetString("MaskedEditReservedError", resourceCulture);
            }
        }

        public static string MediaUploadFailing {
            get {
                return ResourceManager.GetString("MediaUploadFailing", resourceCulture);
            }
        }

        public static string MediaUploadWaiting {
            get {
                return ResourceManager.GetString("MediaUploadWaiting", resourceCulture);
            }
        }

        public static string MediaUploadsFailing {
            get {
                return ResourceManager.GetString("MediaUploadsFailing", resourceCulture);
            }
        }

        public static string MediaUploadsWaiting {
            get {
                return ResourceManager.GetString("MediaUploadsWaiting", resourceCulture);
            }
        }

        public static string Minute {
            get {
                return ResourceManager.GetString("Minute", resourceCulture);
            }
        }

        public static string MissedCall {
            get {
                return ResourceManager.GetString("MissedCall", resourceCulture);
            }
        }

        public static string MissedCalls {
            get {
                return ResourceManager.GetString("MissedCalls", resourceCulture);
            }
        }

        public static string MissingDbFactory {
            get {
                return ResourceManager.GetString("MissingDbFactory", resourceCulture);
            }
        }

        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }

        public static string NewCommandError {
            get {
                return ResourceManager.GetString("NewCommandError", resourceCulture);
            }
        }

        public static string NewConnectionError {
            get {
                return ResourceManager.GetString("NewConnectionError", resourceCulture);
            }
        }

        public static string NewParameterError {
            get {
                return ResourceManager.GetString("NewParameterError", resourceCulture);
            }
        }

        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string NoAttachmentsToPreview {
            get {
                return ResourceManager.GetString("NoAttachmentsToPreview", resourceCulture);
            }
        }

        public static string NoColumnsForRowType {
            get {
                return ResourceManager.GetString("NoColumnsForRowType", resourceCulture);
            }
        }

        public static string NoDataAvailable {
            get {
                return ResourceManager.GetString("NoDataAvailable", resourceCulture);
            }
        }

        public static string NoDataForThisGraph {
            get {
                return ResourceManager.GetString("NoDataForThisGraph", resourceCulture);
            }
        }

        public static string NoTablesInDataContext {
            get {
                return ResourceManager.GetString("NoTablesInDataContext", resourceCulture);
            }
        }

        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        public static string Offline {
            get {
                return ResourceManager.GetString("Offline", resourceCulture);
            }
        }

        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        public static string OpenDatabaseError {
            get {
                return ResourceManager.GetString("OpenDatabaseError", resourceCulture);
            }
        }

        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }

        public static string ParameterNullFormat {
            get {
                return ResourceManager.GetString("ParameterNullFormat", resourceCulture);
            }
        }

        public static string ParameterValueFormat {
            get {
                return ResourceManager.GetString("ParameterValueFormat", resourceCulture);
            }
        }

        public static string PasswordHasChanged {
            get {
                return ResourceManager.GetString("PasswordHasChanged", resourceCulture);
            }
        }

        public static string PermissionRequired {
            get {
                return ResourceManager.GetString("PermissionRequired", resourceCulture);
            }
        }

        public static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }

        public static string PleaseReactivate {
            get {
                return ResourceManager.GetString("PleaseReactivate", resourceCulture);
            }
        }

        public static string PrepareCommandError {
            get {
                return ResourceManager.GetString("PrepareCommandError", resourceCulture);
            }
        }

        public static string PropertyNotFound {
            get {
                return ResourceManager.GetString("PropertyNotFound", resourceCulture);
            }
        }

        public static string PushNotifications {
            get {
                return ResourceManager.GetString("PushNotifications", resourceCulture);
            }
        }

        public static string RecentlyUsed {
            get {
                return ResourceManager.GetString("RecentlyUsed", resourceCulture);
            }
        }

        public static string Recents {
            get {
                return ResourceManager.GetString("Recents", resourceCulture);
            }
        }

        public static string RefreshCache {
            get {
                return ResourceManager.GetString("RefreshCache", resourceCulture);
            }
        }

        public static string Reinitialize {
            get {
                return ResourceManager.GetString("Reinitialize", resourceCulture);
            }
        }

        public static string RemoteAssistance {
            get {
                return ResourceManager.GetString("RemoteAssistance", resourceCulture);
            }
        }

        public static string RemoteAssistancePermissionMessage {
            get {
                return ResourceManager.GetString("RemoteAssistancePermissionMessage", resourceCulture);
            }
        }

        public static string Required {
            get {
                return ResourceManager.GetString("Required", resourceCulture);
            }
        }

        public static string RollbackTransactionError {
            get {
                return ResourceManager.GetString("RollbackTransactionError", resourceCulture);
            }
        }

        public static string RootedMessage {
            get {
                return ResourceManager.GetString("RootedMessage", resourceCulture);
            }
        }

        public static string Scan {
            get {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }

        public static string ScanBarcode {
            get {
                return ResourceManager.GetString("ScanBarcode", resourceCulture);
            }
        }

        public static string SchemaChangedMessage {
            get {
                return ResourceManager.GetString("SchemaChangedMessage", resourceCulture);
            }
        }

        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }

        public static string SelectADate {
            get {
                return ResourceManager.GetString("SelectADate", resourceCulture);
            }
        }

        public static string SelectADateAndTime {
            get {
                return ResourceManager.GetString("SelectADateAndTime", resourceCulture);
            }
        }

        public static string SelectATime {
            get {
                return ResourceManager.GetString("SelectATime", resourceCulture);
            }
        }

        public static string SelectTable {
            get {
                return ResourceManager.GetString("SelectTable", resourceCulture);
            }
        }

        public static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }

        public static string Sent {
            get {
                return ResourceManager.GetString("Sent", resourceCulture);
            }
        }

        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }

        public static string StorageNotFound {
            get {
                return ResourceManager.GetString("StorageNotFound", resourceCulture);
            }
        }

        public static string StorageTypeMismatch {
            get {
                return ResourceManager.GetString("StorageTypeMismatch", resourceCulture);
            }
        }

        public static string Tables {
            get {
                return ResourceManager.GetString("Tables", resourceCulture);
            }
        }

        public static string TextMessage {
            get {
                return ResourceManager.GetString("TextMessage", resourceCulture);
            }
        }

        public static string ThirdPartySoftware {
            get {
                return ResourceManager.GetString("ThirdPartySoftware", resourceCulture);
            }
        }

        public static string TimeZoneFormat {
            get {
                return ResourceManager.GetString("TimeZoneFormat", resourceCulture);
            }
        }

        public static string TooManyAutoIncrementColumns {
            get {
                return ResourceManager.GetString("TooManyAutoIncrementColumns", resourceCulture);
            }
        }

        public static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }

        public static string TraceExecuteNonQuery {
            get {
                return ResourceManager.GetString("TraceExecuteNonQuery", resourceCulture);
            }
        }

        public static string TraceExecuteScalar {
            get {
                return ResourceManager.GetString("TraceExecuteScalar", resourceCulture);
            }
        }

        public static string TraceExecuteScalarNull {
            get {
                return ResourceManager.GetString("TraceExecuteScalarNull", resourceCulture);
            }
        }

        public static string TraceString {
            get {
                return ResourceManager.GetString("TraceString", resourceCulture);
            }
        }

        public static string Transaction {
            get {
                return ResourceManager.GetString("Transaction", resourceCulture);
            }
        }

        public static string TransactionData {
            get {
                return ResourceManager.GetString("TransactionData", resourceCulture);
            }
        }

        public static string TransactionFunctionError {
            get {
                return ResourceManager.GetString("TransactionFunctionError", resourceCulture);
            }
        }

        public static string TransactionNotDisposed {
            get {
                return ResourceManager.GetString("TransactionNotDisposed", resourceCulture);
            }
        }

        public static string Unfavorite {
            get {
                return ResourceManager.GetString("Unfavorite", resourceCulture);
            }
        }

        public static string UnfinishedTransactionsFailing {
            get {
                return ResourceManager.GetString("UnfinishedTransactionsFailing", resourceCulture);
            }
        }

        public static string UnfinishedTransactionsWaiting {
            get {
                return ResourceManager.GetString("UnfinishedTransactionsWaiting", resourceCulture);
            }
        }

        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }

        public static string UpdateMetadata {
            get {
                return ResourceManager.GetString("UpdateMetadata", resourceCulture);
            }
        }

        public static string UploadingDocuments {
            get {
                return ResourceManager.GetString("UploadingDocuments", resourceCulture);
            }
        }

        public static string UploadingMedia {
            get {
                return ResourceManager.GetString("UploadingMedia", resourceCulture);
            }
        }

        public static string UserBusy {
            get {
                return ResourceManager.GetString("UserBusy", resourceCulture);
            }
        }

        public static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }

        public static string WarningString {
            get {
                return ResourceManager.GetString("WarningString", resourceCulture);
            }
        }

        public static string X_OutOf_Y {
            get {
                return ResourceManager.GetString("X_OutOf_Y", resourceCulture);
            }
        }

        public static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }

        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        public static string YouMustBeOnline {
            get {
                return ResourceManager.GetString("YouMustBeOnline", resourceCulture);
            }
        }
    }
}
