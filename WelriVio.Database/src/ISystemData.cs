/*
 * Property services keyed by row type and property name: normalising names, supplying default
 * values, and validating custom values, returning an object.
 */
using System;

namespace WelriVio.Database
{
   public interface ISystemData
   {
      string NormalisePropertyName(Type rowType, string propertyName );
      object GetDefaultValue(Type rowType, string propertyName );
      object ValidateCustomValue(Type rowType, string propertyName, object value );
   }
}
