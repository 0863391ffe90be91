/*
 * Extension methods for an inventory part offline move row. One flattens the row into
 * separator-delimited text for QR encoding, and the other fills the row's stock location fields
 * from candidate material location rows. PrepareQRString hands off to a private builder that fixes
 * the field order, and any reader of the QR text depends on that order. SetMaterialLocation only
 * assigns fields, so it must run before PrepareQRString if the encoded text is to carry the chosen
 * location.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Row extension class for <see cref="MobileInvPartOfflineMoveRow"/>
    /// </summary>
    public static class MobileInvPartOfflineMoveRowExtension
    {
        /// <summary>
        /// Method to Prepare Inventory Part Offline Move row data for QR encoding
        /// </summary>
        /// <param name="row">Row object</param>
        /// <returns> Returns QR string</returns>
        public static string PrepareQRString(this MobileInvPartOfflineMoveRow row)
        {
            // A null row yields null rather than an empty string, so callers must check for null
            // before encoding.
            if (row != null)
            {
                StringBuilder strQRData = InvPartOfflineMoveAsString(row);
                return strQRData.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes fourteen fields in a fixed order, each followed by SEPARATOR, so the text ends
        /// with a separator after Quantity. A null string field appends nothing and leaves an empty
        /// slot between two separators, which keeps every later field in its position.
        /// </summary>
        private static StringBuilder InvPartOfflineMoveAsString(MobileInvPartOfflineMoveRow row)
        {
            StringBuilder invPartOfflineMoveString = new StringBuilder();
            invPartOfflineMoveString.Append(row.ExternalOfflineMoveId);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.PartNo);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.Description);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.FromContract);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.FromLocationNo);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.ToContract);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.ToLocationNo);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.LotBatchNo);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.SerialNo);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.EngChgLevel);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.WaivDevRejNo);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.ActivitySeq);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.ConfigurationId);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            invPartOfflineMoveString.Append(row.Quantity);
            invPartOfflineMoveString.Append(MobileInvPartOfflineMoveRow.SEPARATOR);
            return invPartOfflineMoveString;
        }

        /// <summary>
        /// Sets material location
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="possibleLocations">List of possible locations</param>
        public static void SetMaterialLocation(this MobileInvPartOfflineMoveRow row, IEnumerable<MobileMaterialLocationRow> possibleLocations)
        {
            if (row != null)
            {
                // With exactly one candidate, the whole location identity is copied: lot, serial,
                // engineering change level, WaivDevRejNo, source location, ActivitySeq and
                // ConfigurationId. ToContract and Quantity are left as they are.
                if (possibleLocations != null && possibleLocations.Count() == 1)
                {
                    MobileMaterialLocationRow singleLocation = possibleLocations.First();
                    row.LotBatchNo = singleLocation.LbNo;
                    row.SerialNo = singleLocation.SerialNo;
                    row.EngChgLevel = singleLocation.EcLevel;
                    row.WaivDevRejNo = singleLocation.WdrNo;
                    row.FromLocationNo = singleLocation.LocaNo;
                    row.ActivitySeq = singleLocation.ActivitySeq;
                    row.ConfigurationId = singleLocation.ConfigurationId;
                }
                else if (possibleLocations != null && possibleLocations.Any())
                {
                    // With several candidates, a field is set only when every candidate agrees on
                    // it. For example, lot numbers A and A with serials 1 and 2 set LotBatchNo to
                    // A and leave SerialNo unchanged. A null or empty list changes nothing.
                    string[] distinctLotBatches = possibleLocations.Select(x => x.LbNo).Distinct().ToArray();
                    if (distinctLotBatches.Length == 1)
                    {
                        row.LotBatchNo = distinctLotBatches[0];
                    }
                    // Distinct treats null as a value, so if every candidate has a null serial,
                    // SerialNo is set to null.
                    string[] distinctSerials = possibleLocations.Select(x => x.SerialNo).Distinct().ToArray();
                    if (distinctSerials.Length == 1)
                    {
                        row.SerialNo = distinctSerials[0];
                    }
                }
            }
        }
    }
}
