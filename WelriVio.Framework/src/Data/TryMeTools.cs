using WelriVio.Database;
using WelriVio.Database.SQLite;
using WelriVio.Data;
using WelriVio.Framework.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace WelriVio.Framework.Data
{
    public class TryMeTools
    {

        public static void GetListOfDateTimeMembersForSettingUpTryMeData(DataContext ctx)
        {


        }

        /// <summary>
        /// This method is used to change dates amongst master data. The change is calculated AFTER the master data has been installed.
        /// The Median (middle value) is fetched, and this gives us the nr. of days to shift the dates. We then set the date values according
        /// to the shift (the time component is set to 00:00:00).
        /// </summary>
        /// <param name="ctx">a datacontext to be used for having the DateTime values</param>
        /// <param name="dateColumnsToCalculateShift">a list of the Row types to check for DateTime properties</param>
        /// <param name="dateColumnsToChange">list of attributes to change with the value retrieved from the median date fetched from 'dateColumnsToCalculateShift'</param>
        public static void ChangeDatesAccordingToMedian(DataContext ctx, Dictionary<Type, string[]> dateColumnsToCalculateShift, Dictionary<Type, string[]> dateColumnsToChange)
        {
            // 1. first we find the our required shift in dates
            var requiredShift = CalculateMedianDates(ctx, dateColumnsToCalculateShift);

            // A zero shift means no dates were found or the median is already today. In that case
            // nothing is written or submitted.
            if (requiredShift != TimeSpan.Zero)
            {
                ChangeDates(ctx, dateColumnsToChange, requiredShift);
            }
        }

        /// <summary>
        /// This method should calculate the median of the DateTime values of the dates defined in Types and fields.
        /// The returned TimeSpan can for example be used to change dates.
        /// </summary>
        private static TimeSpan CalculateMedianDates(DataContext ctx, Dictionary<Type, string[]> dateColumnsToCalculateShift)
        {

            // Dates from all types and columns are pooled, so one median covers them all.
            var allDates = new List<DateTime>();

            foreach (Type objectType in dateColumnsToCalculateShift.Keys)
            {
                allDates.AddRange(
                    GoThroughDateValues(ctx, objectType, dateColumnsToCalculateShift[objectType], ProcessMode.GetDates)
                    );
            }

            if (allDates.Any())
            {
                // With an even count the lower of the two middle dates is used.
                var median = allDates.Median();
                // Both values are date-only, so the shift is whole days. A median of the 10th with
                // today the 15th gives +5 days. A median in the future gives a negative shift.
                return DateTime.Now.Date.Subtract(median);
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// This method changes any dates amongtg the Types and fields with the requiredShift
        /// To be used when you HAVE calculated the median using: CalculateMedianDates ..
        /// </summary>
        public static void ChangeDates(DataContext ctx, Dictionary<Type, string[]> dateColumnsToChange, TimeSpan requiredShift)
        {
            // 4. iterate through all DateTime values and change them!
            foreach (Type objectType in dateColumnsToChange.Keys)
            {
                // The shift is added to the full stored value, so the time of day is kept. Only
                // collected dates are truncated.
                GoThroughDateValues(ctx, objectType, dateColumnsToChange[objectType], ProcessMode.ChangeDates, requiredShift);
            }

            // 5. Submit these changes
            ctx.SubmitChanges(false);
        }

        private static List<DateTime> GoThroughDateValues(DataContext ctx, Type rowType, string[] columnNames, ProcessMode mode, TimeSpan? requiredShift = null)
        {
            var result = new List<DateTime>();

            // loop through all member columns to fetch all dates in the rows
            IMetaTable table = ctx.Model.GetTable(rowType);

            // An unknown type, no matching columns or no table yields an empty result and changes
            // nothing.
            if (table != null)
            {
                // Columns are matched by exact PropertyName.
                var memberColumns = table.DataMembers.Where(x => columnNames.Contains(x.PropertyName));

                if (memberColumns.Any())
                {
                    //get an ITable from the db-context.
                    ITable rows = ctx.GetTable(table);

                    if (rows != null)
                    {
                        foreach (var member in memberColumns)
                        {
                            // for each row, pick the Date value and add it to the list:
                            foreach (var row in rows)
                            {
                                object val = member.GetValue(row);

                                if (val != null)
                                {
                                    // Values that are not DateTime are skipped.
                                    var date = val as DateTime?;
                                    if (date != null && date.HasValue)
                                    {
                                        if (mode == ProcessMode.GetDates)
                                        {
                                            result.Add(date.Value.Date);
                                        }
                                        else
                                        {
                                            // Only RowBase rows are changed. Each row is attached
                                            // before its value is assigned.
                                            if (requiredShift != null && row is RowBase)
                                            {
                                                rows.Attach(row);
                                                // If an assignment throws, that value stays
                                                // unchanged and the remaining rows and columns are
                                                // still processed.
                                                try
                                                {
                                                    ((RowBase)row)[member.PropertyName] = date.Value.Add((TimeSpan)requiredShift);

                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // In ChangeDates mode the list is always empty.
            return result;
        }

        private enum ProcessMode
        {
            GetDates = 0,
            ChangeDates = 1
        }
    }


}
