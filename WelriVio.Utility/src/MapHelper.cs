using System;

namespace WelriVio.Utility
{
   /// <summary>
   /// Provides some google map specific calculation
   /// </summary>
   public static class MapHelper
   {
      /// <summary>
      /// Radius in metres for a spherical earth; results are therefore approximate, since the earth
      /// is treated as a sphere.
      /// </summary>
      private const double g_EarthRadiusM = 6367450.0;

      /// <summary>
      /// Pi divided by 180, so degrees times this value give radians.
      /// </summary>
      private const double g_Convert2Rad = 0.017453292519943295769236907684886127134428718885417;

      private const double g_Convert2Deg = (1.0 / g_Convert2Rad);

      /// <summary>
      /// Calculates the distance between two points in meters
      ///  using the haversine formula
      /// </summary>
      public static double DistanceBetweenPointsLatLong(double latitude1, double longitude1, double latitude2, double longitude2)
      {

         // Difference in position
         double position1Latitude = latitude1 * g_Convert2Rad;
         double position1Longitude = longitude1 * g_Convert2Rad;

         double position2Latitude = latitude2 * g_Convert2Rad;

         double djLon = (longitude2 * g_Convert2Rad) - position1Longitude;

         // Use the haversine formula to calculate the distance
         // the formula that references the earth uses ellipsoid calculations,
         // where as the haversine formula just uses a sphere
         double ds = Math.Sin((position2Latitude - position1Latitude) * 0.5);

         double dk = Math.Sin(djLon * 0.5);
         double c = ds * ds + Math.Cos(position1Latitude) * Math.Cos(position2Latitude) * dk * dk;

         // Atan2 of the square roots gives the central angle without the domain errors Asin can
         // hit when rounding pushes c slightly above 1.
         double d = 2.0 * Math.Atan2(Math.Sqrt(c), Math.Sqrt(1.0 - c));

         return g_EarthRadiusM * d;
      }

      /// <summary>
      /// Calculates an offset for a latitude distance based on the latitude of the center of
      /// the map. Distance in degrees is different for every latitude
      /// </summary>
      public static double LatitudeDistance(double metres)
      {
         // Uses the same radius as the distance method, so one degree of latitude is about 111,130
         // metres.
         return metres / g_EarthRadiusM * g_Convert2Deg;
      }

      /// <summary>
      /// Calculates an offset for a longitude distance based on the latitude of the center of
      /// the map. Distance in degrees is different for every latitude
      /// </summary>
      public static double LongitudeDistance(double metres, double latitude)
      {
         // Longitude degrees widen as cos(latitude) shrinks; at 60 degrees a metre spans twice as
         // many degrees as at the equator, and at the poles the divisor reaches zero.
         return metres / (g_EarthRadiusM * Math.Cos(latitude * g_Convert2Rad)) * g_Convert2Deg;
      }
   }
}
