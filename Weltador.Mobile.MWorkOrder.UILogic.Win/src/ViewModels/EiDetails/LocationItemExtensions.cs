/*
 * Computes destination points on a sphere. GetAtDistanceBearing moves a LocationItem a distance in
 * meters along a compass bearing with the great-circle destination formula. GetCirclePoints calls
 * it at evenly spaced bearings to build a closed ring around a center. Angles go in and come out
 * in degrees, and all the trigonometry runs in radians.
 */
using System;
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
   public static class LocationItemExtensions
   {
      public static LocationItem GetAtDistanceBearing(this LocationItem point, double distance, double bearing)
      {

         double latitudeInRadians = point.Latitude * (Math.PI / 180);
         double longitudeInRadians = point.Longitude * (Math.PI / 180);

         // Angular distance in radians, so 10000 m gives about 0.00157.
         double distanceRatio = distance / 6378137; // Earth radius in meters

         double bearingInRadians = bearing * (Math.PI / 180);

         double newLatitudeInRadians = Math.Asin(
             Math.Sin(latitudeInRadians) * Math.Cos(distanceRatio) +
             Math.Cos(latitudeInRadians) * Math.Sin(distanceRatio) *
             Math.Cos(bearingInRadians));

         var newLongitudeInRadians = longitudeInRadians + Math.Atan2(
             Math.Sin(bearingInRadians) * Math.Sin(distanceRatio) * Math.Cos(latitudeInRadians),
             Math.Cos(distanceRatio) - Math.Sin(latitudeInRadians) * Math.Sin(newLatitudeInRadians));
         // Shifts by π, takes the remainder of a full turn and shifts back, so a longitude past
         // 180° wraps around: 190° becomes -170°.
         var wrappedLongitudeInRadians = (newLongitudeInRadians + Math.PI) % (2 * Math.PI) - Math.PI;

         return new LocationItem
                   {
                      Latitude = newLatitudeInRadians * (180 / Math.PI),
                      Longitude = wrappedLongitudeInRadians * (180 / Math.PI)
                   };
      }

      public static IList<LocationItem> GetCirclePoints(this LocationItem center, double radius, int nrOfPoints = 50)
      {
         double anglePerPoint = 360d / nrOfPoints;
         var points = new List<LocationItem>();
         // The loop includes nrOfPoints, so the last bearing is 360° and repeats the first point
         // to close the ring; the default of 50 gives 51 points 7.2° apart.
         for (int i = 0; i <= nrOfPoints; i++)
         {
            points.Add(center.GetAtDistanceBearing(radius, anglePerPoint * i));
         }
         return points;
      }
   }
}
