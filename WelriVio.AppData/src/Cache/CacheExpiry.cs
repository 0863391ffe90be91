/*
 * Decides whether cached data for an entity is stale. FromEntity reads the cache invalidation
 * setting, preferring the app metadata's sync entity over the projection's entity. It turns that
 * setting into a period plus, for After, a fixed duration. HasExpired then compares a last-update
 * time against local now. Settings that cannot be read become Never, which never expires.
 */
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using System;
using System.Globalization;

namespace WelriVio.AppData.Cache
{
    internal sealed class CacheExpiry
    {
        /// <summary>
        /// Selects the rule HasExpired applies; _after is only used when the period is After.
        /// </summary>
        private readonly InvalidationPeriod _period;
        private readonly TimeSpan _after;

        public static CacheExpiry FromEntity(IMetadata metadata, ILogger logger, string projectionName,
            string entityName)
        {
            CpiEntity appEntity = null;
            metadata.CpiMetaData.App?.SyncEntities?.Entities?.TryGetValue(entityName, out appEntity);
            var projEntity = metadata.FindEntity(projectionName, entityName);
            // The app-level setting wins. The projection's setting is used only when the app
            // entity is missing or has no CacheInvalidation.
            var invalidation = appEntity?.SyncPolicy?.CacheInvalidation ?? projEntity?.SyncPolicy?.CacheInvalidation;

            if (appEntity == null)
            {
                if (projEntity?.SyncPolicy != null)
                {
                    Logger.Current.Warning("The entity/query {0} was not found in app meta. Cache invalidation defined in projection meta will be used.",
                        entityName);
                }
            }

            InvalidationPeriod period = invalidation?.Interval ?? InvalidationPeriod.Never;
            TimeSpan after = TimeSpan.Zero;

            // For After, Time must parse as an invariant integer and Period must be day, hour or
            // min. For example, Time "12" with Period "hour" gives 12 hours.
            if (invalidation != null && invalidation.Interval == InvalidationPeriod.After)
            {
                if (int.TryParse(invalidation.Time, NumberStyles.Integer, CultureInfo.InvariantCulture, out var amount))
                {
                    switch (invalidation.Period)
                    {
                        case "day":
                            after = TimeSpan.FromDays(amount);
                            break;
                        case "hour":
                            after = TimeSpan.FromHours(amount);
                            break;
                        case "min":
                            after = TimeSpan.FromMinutes(amount);
                            break;
                    }
                }

                // A zero or negative amount, an unparsable Time or an unknown Period all leave
                // after at zero or below. The entity then falls back to Never instead of counting
                // as expired on every check.
                if (after <= TimeSpan.Zero)
                {
                    logger.Warning("Failed to load cache invalidation configuration for entity " + projectionName +
                                   "." + entityName + ". Using 'Never'");
                    period = InvalidationPeriod.Never;
                }
            }

            return new CacheExpiry(period, after);
        }

        public CacheExpiry(InvalidationPeriod period, TimeSpan after)
        {
            _period = period;
            _after = after;
        }

        public bool HasExpired(DateTime lastUpdateTime)
        {
            switch (_period)
            {
                case InvalidationPeriod.Daily:
                    // Daily expiry: anything last updated before local midnight today is stale.
                    var startOfDay = DateTime.Now.Date;
                    return lastUpdateTime < startOfDay;

                case InvalidationPeriod.Weekly:
                    var startOfWeek = StartOfWeek();
                    return lastUpdateTime < startOfWeek;

                case InvalidationPeriod.After:
                    // The clamped add keeps a very large duration from overflowing DateTime.
                    var expires = SafeDateTimeAdd(lastUpdateTime, _after);
                    return expires < DateTime.Now;

                default:
                    // Never, or bogus value
                    return false;
            }
        }

        private static DateTime StartOfWeek()
        {
            // DayOfWeek counts Sunday as 0, so subtracting one and wrapping gives days since
            // Monday. Wednesday (3) gives 2; Sunday (0) gives -1, then 6. The week therefore
            // starts at midnight on the most recent Monday.
            var daysSinceSunday = (int) DateTime.Now.DayOfWeek - 1;
            if (daysSinceSunday < 0)
                daysSinceSunday += 7;

            var startOfWeek = DateTime.Now;
            startOfWeek = startOfWeek.AddDays(-daysSinceSunday);
            return startOfWeek.Date;
        }

        private static DateTime SafeDateTimeAdd(DateTime dateTime, TimeSpan timeSpan)
        {
            // Checking against MaxValue minus the span avoids the ArgumentOutOfRangeException that
            // DateTime.Add throws past MaxValue. Such dates saturate at MaxValue, which never lies
            // before now.
            if (DateTime.MaxValue.Subtract(timeSpan) < dateTime)
            {
                return DateTime.MaxValue;
            }

            return dateTime.Add(timeSpan);
        }
    }
}
