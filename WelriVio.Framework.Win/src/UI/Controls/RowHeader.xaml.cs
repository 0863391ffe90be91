/*
 * Builds a header row of bold text blocks from the keys of a string dictionary that serves as the
 * data context, and rebuilds it whenever that context changes.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Collections.Generic;
using Windows.UI.Text;

namespace WelriVio.Framework.UI.Controls
{
   public sealed partial class RowHeader : UserControl
   {
      public RowHeader()
      {
         this.InitializeComponent();
      }


      private void RowHeader_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
      {
         var data = this.DataContext as Dictionary<string, string>;
         // The row is cleared first, so a null or non-dictionary context leaves an empty header
         // instead of the previous columns.
         TableHeader.Children.Clear();
         if (data is not null)
         {
            foreach (var item in data)
            {
               TableHeader.Children.Add(this.CreateHeaderColumn(item));
            }
         }
      }
      /// <summary>
      /// Only the key is shown and the value is ignored; every column gets the same fixed width of
      /// 200.
      /// </summary>
      private TextBlock CreateHeaderColumn(KeyValuePair<string, string> item)
      {
         var tb = new TextBlock()
         {
            Width = 200,
            FontWeight = FontWeights.Bold,
            Margin = new Thickness(0, 10, 5, 10),
            HorizontalAlignment = HorizontalAlignment.Left,
            Text = item.Key
         };
         return tb;
      }
   }
}
