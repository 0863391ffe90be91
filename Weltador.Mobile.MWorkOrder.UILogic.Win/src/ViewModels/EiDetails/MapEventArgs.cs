/*
 * Event data holding a map location, a distance and a flag for drawing a circle; the constructor
 * only copies its three arguments into settable properties.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
   public class MapEventArgs : EventArgs
   {
      public double Distance { get; set; }

      public bool ShowCircle { get; set; }

      public LocationItem Location { get; set; }

      public MapEventArgs(LocationItem location, double distance, bool showCircle)
      {
         Distance = distance;
         Location = location;
         ShowCircle = showCircle;
      }

   }
}
