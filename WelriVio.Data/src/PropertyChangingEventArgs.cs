using System;

namespace WelriVio.Data
{
   /// <summary>
   /// Provides data for the <see cref="RowBase.PropertyChanging"/> event.
   /// </summary>
   public class PropertyChangingEventArgs : EventArgs
   {
      /// <summary>
      /// Gets the name of the current changing property.
      /// </summary>
      public String PropertyName { get; private set; }

      /// <summary>
      /// Initializes a new instance of the <see cref="PropertyChangingEventArgs"/> class.
      /// </summary>
      /// <param name="propertyName">PropertyName</param>
      public PropertyChangingEventArgs(String propertyName)
      {
        // Stored as given; a null name is accepted.
        PropertyName = propertyName;
      }
   }
}
