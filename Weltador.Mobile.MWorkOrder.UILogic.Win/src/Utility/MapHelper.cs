/*
 * Builds bingmaps: URIs from address rows, loose address strings or a geo-location, and asks the
 * Windows launcher to open them in the maps app. Each public method starts with the scheme prefix
 * and appends either a where= address or a collection= pushpin, each followed by &. It then
 * appends the zoom level, encodes spaces last, and passes the string to LaunchMapWithQueryAsync.
 * That launch is not awaited, and exceptions it raises are caught inside it.
 */
using System;
using System.Globalization;
using System.Text;
using Weltador.Mobile.MWorkOrder.Data;
using System.Collections.Generic;
using Windows.System;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    public static class MapHelperExtentions
    {
        #region Public Methods
        /// <summary>
        /// Every query starts with this prefix, and its parameters follow as name=value pairs
        /// joined by &amp;.
        /// </summary>
        private const string BING_SEARCHSTRING_START = "bingmaps:?";

        /// <summary>
        /// A null row still launches, with only the zoom level (bingmaps:?lvl=16 by default). The
        /// query is not empty, so the fallback centre point is not used.
        /// </summary>
        public static void LauchMapWithQuery(this LocationPartyAddressRow locationPartyAddress, int? zoomLevel = null)
        {                        
            var mapUri = string.Empty;
            StringBuilder sQuery = new StringBuilder();
            sQuery.Append(BING_SEARCHSTRING_START);
            if (locationPartyAddress != null)
            {
                SetWhereElement(sQuery, locationPartyAddress.Address1, locationPartyAddress.Address2, locationPartyAddress.Address3, locationPartyAddress.Address4, locationPartyAddress.Address5, locationPartyAddress.Address6);
                // The & separates the address from the lvl= parameter that SetZoomLevel appends
                // next.
                sQuery.Append("&");
            }

            SetZoomLevel(sQuery, zoomLevel);
            ReplaceSpaces(sQuery);
            LaunchMapWithQueryAsync(sQuery.ToString());
        }

        public static void LauchMapWithQuery(this IGeoLocation geoLocation, int? zoomLevel = null, string description = null)
        {
            var mapUri = string.Empty;
            StringBuilder sQuery = new StringBuilder();
            sQuery.Append(BING_SEARCHSTRING_START);
            if (geoLocation != null)
            {
                // A pushpin is added only when both coordinates are present; otherwise the map
                // opens with just the zoom level. The description becomes the pin label.
                if (geoLocation.Latitude != null)
                {
                    if (geoLocation.Longitude != null)
                    {
                        var locations = new List<Location>();
                        locations.Add(new Location((double)geoLocation.Latitude, (double)geoLocation.Longitude, description));
                        SetMapWithPushpins(sQuery, locations);
                        sQuery.Append("&");
                    }
                }
            }

            SetZoomLevel(sQuery, zoomLevel);
            ReplaceSpaces(sQuery);
            LaunchMapWithQueryAsync(sQuery.ToString());
        }

        public static void LaunchMapWithQuery(this CustomerInfoAddressRow customerInfoAddress, int? zoomLevel = null)
        {
            var mapUri = string.Empty;

            // Unlike the LocationPartyAddressRow overload, a null row leaves mapUri empty.
            // LaunchMapWithQueryAsync then opens its fixed centre point at zoom 10.
            if (customerInfoAddress != null)
            {
                StringBuilder sQuery = new StringBuilder();
                sQuery.Append(BING_SEARCHSTRING_START);
                if (customerInfoAddress != null)
                {
                    SetWhereElement(sQuery, customerInfoAddress.Address1, customerInfoAddress.Address2, customerInfoAddress.City, customerInfoAddress.County, customerInfoAddress.Country);                 
                    sQuery.Append("&");
                }

                SetZoomLevel(sQuery, zoomLevel);
                ReplaceSpaces(sQuery);
                mapUri = sQuery.ToString();
            }
            LaunchMapWithQueryAsync(mapUri);
        }

        public static void LaunchMapWithQuery(this JtTaskAddressRow jtTaskAddress, int? zoomLevel = null)
        {
            var mapUri = string.Empty;

            if (jtTaskAddress != null)
            {
                StringBuilder sQuery = new StringBuilder();
                sQuery.Append(BING_SEARCHSTRING_START);
                if (jtTaskAddress != null)
                {
                    SetWhereElement(sQuery, jtTaskAddress.Address1, jtTaskAddress.Address2, jtTaskAddress.Address3, jtTaskAddress.Address4, jtTaskAddress.Address5, jtTaskAddress.Address6);
                    sQuery.Append("&");
                }

                SetZoomLevel(sQuery, zoomLevel);
                ReplaceSpaces(sQuery);
                mapUri = sQuery.ToString();
            }
            LaunchMapWithQueryAsync(mapUri);
        }

        /// <summary>
        /// This is not an extension method: address strings are passed after the zoom. A null array
        /// omits where= entirely, but an empty array still writes an empty where= followed by
        /// &amp;.
        /// </summary>
        public static void LaunchMapWithQueryWithAddress(int? zoomLevel = null, params string[] addressParts)
        {
            StringBuilder sQuery = new StringBuilder();
            sQuery.Append(BING_SEARCHSTRING_START);
            if (addressParts != null)
            {
                SetWhereElement(sQuery, addressParts);
                sQuery.Append("&");
            }

            SetZoomLevel(sQuery, zoomLevel);
            ReplaceSpaces(sQuery);
            LaunchMapWithQueryAsync(sQuery.ToString());
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Joins the non-empty parts with a comma and an encoded space. For example, ("1 High St",
        /// null, "Leeds") gives where=1 High St,%20Leeds, and ReplaceSpaces encodes the remaining
        /// spaces later. Null elements are skipped, but a null array would throw on Length, so
        /// callers check for it first.
        /// </summary>
        private static void SetWhereElement(StringBuilder sQuery, params string[] addressParts)
        {
            sQuery.Append("where=");
            bool entryAdded = false;
            for (int i = 0; i < addressParts.Length; i++)
            {
                // Ignore any empty address components
                if (!string.IsNullOrEmpty(addressParts[i]))
                {
                    // If we added an entry, and there is another one, add a comma and space as a separator
                    if (entryAdded)
                    {
                        sQuery.Append(",%20");
                    }
                    sQuery.Append(addressParts[i]);
                    entryAdded = true;
                }
            }
        }

        /// <summary>
        /// The zoom defaults to 16 when none is given; any other value is appended unchanged.
        /// </summary>
        private static void SetZoomLevel(StringBuilder sQuery, int? zoomLevel)
        {
            if (zoomLevel != null)
            {
                sQuery.Append("lvl=");
                sQuery.Append(zoomLevel);
            }
            else
                sQuery.Append("lvl=16");
        }

        private static void SetOpenMapCenterPoint(StringBuilder sQuery, Location centrePoint)
        {
            if (centrePoint != null)
            {
                sQuery.Append("cp=");
                sQuery.Append(centrePoint.Latitude);
                sQuery.Append("~");
                sQuery.Append(centrePoint.Longitude);
            }
        }

        /// <summary>
        /// Writes pins separated by ~, each as point.lat_lon with an optional _label. The invariant
        /// culture keeps the decimal separator a dot. One pin at 51.5, -0.12 labelled Depot gives
        /// collection=point.51.5_-0.12_Depot.
        /// </summary>
        private static void SetMapWithPushpins(StringBuilder sQuery, IList<Location> locations)
        {
            if (locations != null)
            {
                sQuery.Append("collection=");
                for (int i = 0; i < locations.Count(); i++)
                {
                    if (i > 0)
                    {
                        sQuery.Append("~");
                    }

                    sQuery.Append("point.");
                    sQuery.Append(locations[i].Latitude.ToString(CultureInfo.InvariantCulture));
                    sQuery.Append("_");
                    sQuery.Append(locations[i].Longitude.ToString(CultureInfo.InvariantCulture));
                    if (!string.IsNullOrEmpty(locations[i].Description))
                    {
                        sQuery.Append("_");
                        sQuery.Append(locations[i].Description);
                    }
                }
            }
        }

        /// <summary>
        /// StringBuilder.Replace changes the caller's builder in place. It encodes spaces in
        /// address parts and pin labels too, so it must run after every parameter is appended.
        /// </summary>
        private static void ReplaceSpaces(StringBuilder sQuery)
        {
            sQuery = sQuery.Replace(" ", "%20"); ;
        }

        /// <summary>
        /// A null or empty URI opens a fixed default centre at zoom 10. Being async void, this
        /// cannot be awaited, and exceptions from building the Uri or launching are caught here and
        /// not rethrown.
        /// </summary>
        private async static void LaunchMapWithQueryAsync(string mapUri = null)
        {
            if (String.IsNullOrEmpty(mapUri))
                mapUri = "bingmaps:?cp=52.907249~-1.247109&lvl=10";
            try
            {
                await Launcher.LaunchUriAsync(new Uri(mapUri));

            }
            catch (Exception exp)
            {
                var msg = exp.Message;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds a coordinate pair with an optional label for pushpins. The two-argument constructor
    /// leaves Description null, so the pin is written without a label.
    /// </summary>
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Description { get; set; }

        public Location(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public Location(double latitude, double longitude, string description) : this(latitude, longitude)
        {
            this.Description = description;
        }
    }
}
