/*
 * Turns a map URL into a serializable navigation parameter that holds either an address or a
 * latitude/longitude pair. Create removes the scheme prefix and requires the location query
 * marker. It then passes the remaining query string to the private parsing constructor. The result
 * is kept only if an address was found or the coordinates pass MapHelperShared.IsValidLatLng. Any
 * exception while parsing makes Create return null.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using JetBrains.Annotations;

namespace WelriVio.Framework.UI.Maps
{
    /// <summary>
    /// NavigationParameter for launching the native map from the app.
    /// 
    /// Valid urls:
    ///     weltador-map://location?address={address}
    ///     weltador-map://location?lat={latitude}&amp;long={longitude}
    /// </summary>
    [DataContract]
    public sealed class MapNavParam : NavigationParameter
    {
        public const string MapsUrlPrefix = "weltador-map://";
        private const string QueryLocation = "location?";
        private const string ParamAddress = "address";
        private const string ParamLatitude = "lat";
        private const string ParamLongitude = "long";

        [DataMember]
        public double Latitude { get; private set; }

        [DataMember]
        public double Longitude { get; private set; }

        [DataMember]
        public string Address { get; private set; }

        private MapNavParam()
        {
        }

        private MapNavParam(string urlParams)
        {
            // Each '&'-separated pair is split on '='. A pair without '=' or a repeated key
            // throws, which Create turns into null. Example: "lat=1.5&long=2" yields {lat:"1.5",
            // long:"2"}.
            var urlArgsDict = urlParams.Split('&').ToDictionary(s => s.Split('=')[0], s => s.Split('=')[1]);
            
            if (urlArgsDict.ContainsKey(ParamAddress))
            {
                Address = urlArgsDict[ParamAddress];
            }

            if (urlArgsDict.ContainsKey(ParamLatitude))
            {
                // Keys that are absent leave Latitude and Longitude at their default of 0.
                Latitude = urlArgsDict[ParamLatitude].ToDouble();
            }

            if (urlArgsDict.ContainsKey(ParamLongitude))
            {
                Longitude = urlArgsDict[ParamLongitude].ToDouble();
            }
        }

        [CanBeNull]
        public static MapNavParam Create(string url)
        {
            try
            {
                var args = url.Replace(MapsUrlPrefix, string.Empty);
                if (!args.Contains(QueryLocation))
                {
                    return null;
                }

                var navParam = new MapNavParam(args.Replace(QueryLocation, string.Empty));

                // An address alone is enough; the coordinates are only checked when no address key
                // was present.
                return IsValid(navParam) ? navParam : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool IsValid(MapNavParam navParam)
        {
            return navParam != null && (navParam.Address != null || MapHelperShared.IsValidLatLng(navParam.Latitude, navParam.Longitude));
        }
    }
}
