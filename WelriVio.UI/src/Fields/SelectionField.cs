/*
 * Base for fields that choose from an ItemsSource. While a new ItemsSource is assigned and
 * announced, a flag makes the Value setter ignore writes; a Value change is then raised so
 * bindings re-read it against the new items. A change of ActualIsRequired also re-raises
 * ItemsSource, since a subclass's item list can depend on it.
 */
using System.Threading.Tasks;

namespace WelriVio.UI.Fields
{
   public abstract class SelectionField : Field
   {
      private bool _updatingItemsSource;
      private object _value;
      private object _itemsSource;

      public override object Value
      {
         get
         {
            return _value = base.Value;
         }
         set
         {
            if (!_updatingItemsSource)
            {
               _value = value;
               base.Value = _value;
            }
         }
      }

      public virtual object ItemsSource
      {
         get
         {
            return _itemsSource;
         }
         set
         {
            // Comparison is by reference for objects, so a new but equal collection still counts
            // as a change.
            if (_itemsSource != value)
            {
               try
               {
                  _updatingItemsSource = true;
                  _itemsSource = value;
                  OnPropertyChanged(nameof(ItemsSource));
               }
               finally
               {
                  // The flag is cleared in finally so that an exception from a handler does not
                  // leave Value locked against writes.
                  _updatingItemsSource = false;
               }
               OnPropertyChanged(nameof(Value));
            }
         }
      }

      public virtual Task<object> GetItemsSourceAsync()
      {
         return Task.FromResult<object>(_itemsSource);
      }

      protected override void OnPropertyChanged(string propertyName)
      {
         base.OnPropertyChanged(propertyName);
         if (propertyName == nameof(ActualIsRequired))
         {
            OnPropertyChanged(nameof(ItemsSource));
         }
      }
   }
}
