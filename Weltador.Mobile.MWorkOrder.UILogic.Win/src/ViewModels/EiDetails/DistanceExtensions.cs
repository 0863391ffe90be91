/*
 * Maps a Distance choice to a number: All becomes -1, and the others become their listed figure,
 * multiplied by 1.609344 when the units are Miles.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
   using System;

   public static class DistanceExtensions
   {
      public static double To(this Distance distance, DistanceUnits currentUnits = DistanceUnits.Kilometers)
      {
         double value = 0;

         // Any value not listed below, such as an integer cast to Distance, throws
         // ArgumentOutOfRangeException.
         switch (distance)
         {
            case Distance.All:
               value = -1;
               break;
            case Distance.One:
               value = 1;
               break;
            case Distance.Five:
               value = 5;
               break;
            case Distance.Ten:
               value = 10;
               break;
            case Distance.Twenty:
               value = 20;
               break;
            case Distance.Thirty:
               value = 30;
               break;
            case Distance.Fifty:
               value = 50;
               break;
            case Distance.OneHundred:
               value = 100;
               break;
            default:
               throw new ArgumentOutOfRangeException("distance");
         }

         // The -1 sentinel skips unit scaling, so All stays -1 in either unit, while Ten with
         // Miles gives 10 * 1.609344 = 16.09344.
         if (value == -1)
         {
            return -1;
         }
         else if(currentUnits == DistanceUnits.Miles)
         {
            // convert to Km
            return value * 1.609344;
         }
         return value;
      }
   }
}
