/*
 * Base for fields that take typed entry, adding switches for barcode input and for showing the
 * soft keyboard on focus, both on by default.
 */
namespace WelriVio.UI.Fields
{
   public abstract class EntryField : Field 
   {
      private bool _barcodeEnabled = true;
      private bool _showSoftKeyboardOnFocus = true;

      public bool BarcodeEnabled
      {
         get
         {
            return _barcodeEnabled;
         }
         set
         {
            // Change notification is raised only when the value actually differs.
            if (value != _barcodeEnabled)
            {
               _barcodeEnabled = value;
               OnPropertyChanged(nameof(BarcodeEnabled));
            }
         }
      }

      public bool ShowSoftKeyboardOnFocus
      {
         get
         {
            return _showSoftKeyboardOnFocus;
         }
         set
         {
            if (value != _showSoftKeyboardOnFocus)
            {
               _showSoftKeyboardOnFocus = value;
               OnPropertyChanged(nameof(ShowSoftKeyboardOnFocus));
            }
         }
      }
   }
}
