/*
 * Lets listeners be told, through an event, that a property is about to change.
 */
using System;

namespace WelriVio.Data
{
   public interface INotifyPropertyChanging
   {
	  event EventHandler<PropertyChangingEventArgs> PropertyChanging;
   }
}
