/*
 * Seventeen journal event kinds, StatusChange 0 through SignedOff 16, numbered in declaration
 * order; append new kinds to keep existing values.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum WoJournalEventType
    {
        StatusChange,
        Iswb,
        Sds,
        EventFieldChange,
        Appointment,
        WorkOrderCreated,
        PriceAuthorized,
        PriceLimitCrossed,
        MobileTransfer,
        RevisitRequest,
        OperationCompleted,
        TaskCompleted,
        ServiceQuotation,
        SrvQuoRevChange,
        FinallyPosted,
        TaskOnHold,
        SignedOff
    }
}
