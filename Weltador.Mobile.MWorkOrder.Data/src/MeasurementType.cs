/*
 * Fourteen measurement kinds, each carrying a ServerValue string identical to its member name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MeasurementType
    {
        /// <summary>
        /// Ordinals run from 0 here to 13 for StringValue; add members at the end so existing
        /// numbers stay put.
        /// </summary>
        [ServerValue("RecordedReading")]
        RecordedReading,
        [ServerValue("MeterRollOver")]
        MeterRollOver,
        [ServerValue("MeterChangeBefore")]
        MeterChangeBefore,
        [ServerValue("MeterChangeAfter")]
        MeterChangeAfter,
        [ServerValue("IncorrectReading")]
        IncorrectReading,
        [ServerValue("PreliminaryReading")]
        PreliminaryReading,
        [ServerValue("MeterSetup")]
        MeterSetup,
        [ServerValue("AutomaticallyGenerated")]
        AutomaticallyGenerated,
        [ServerValue("Backdated")]
        Backdated,
        [ServerValue("Calculated")]
        Calculated,
        [ServerValue("LastReaddingBeforeStopUser")]
        LastReaddingBeforeStopUser,
        /// <summary>
        /// MeterChange is 11, after its Before and After variants at 2 and 3.
        /// </summary>
        [ServerValue("MeterChange")]
        MeterChange,
        [ServerValue("StopUser")]
        StopUser,
        [ServerValue("StringValue")]
        StringValue
    }
}
