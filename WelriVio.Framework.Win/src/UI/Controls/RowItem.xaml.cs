/*
 * Rebuilds one row of string key/value data each time the control's data context changes. Narrow
 * rows become a horizontal line of value cells under RowHeader's columns, and wider rows become
 * one nested panel of "key: value" lines.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Collections.Generic;
using System;

namespace WelriVio.Framework.UI.Controls
{
   public sealed partial class RowItem : UserControl
   {
      public RowItem()
      {
         this.InitializeComponent();
      }

      private const int NoOfColumns = 8;

      private void TableItem_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
      {
         var row = this.DataContext as Dictionary<string, string>;
         // Clearing before the type check leaves a null or non-dictionary context with an empty
         // row instead of stale cells.
         TableRow.Children.Clear();
         if (row is not null)
         {
            // Rows with up to 8 fields show as one horizontal line of values; wider rows switch to
            // a vertical key: value list, e.g. 9 fields give 9 stacked lines.
            TableRow.Orientation = row.Count <= NoOfColumns ? Orientation.Horizontal : Orientation.Vertical;
            if (TableRow.Orientation == Orientation.Horizontal)
            {
               foreach (var item in row)
               {
                  // Only values are shown here, since the keys appear once in the header row.
                  TableRow.Children.Add(CreateTableTypeTemplate(item));
               }
            }
            else
            {
               TableRow.Children.Add(CreateListTypeTemplate(row));
            }
         }
      }

      private StackPanel CreateListTypeTemplate(Dictionary<string, string> row)
      {
         var sp = new StackPanel()
         {
            HorizontalAlignment = HorizontalAlignment.Left
         };
         foreach (var value in row)
         {
            // Each line pairs key and value, e.g. key "Id" with value "7" reads "Id: 7".
            var tb = new TextBlock()
            {
               Text = string.Format("{0}: {1}", value.Key, value.Value),
               HorizontalAlignment = HorizontalAlignment.Left,
               Margin = new Thickness(0, 5, 0, 5)
            };
            sp.Children.Add(tb);
         }
         return sp;
      }

      private TextBlock CreateTableTypeTemplate(KeyValuePair<string, string> item)
      {
         // Width 200 and this margin match RowHeader's column cells, so values sit under their
         // headers.
         var tb = new TextBlock
         {
            Width = 200,
            Text = item.Value,
            Margin = new Thickness(0, 10, 5, 10)
         };
         return tb;
      }
   }
}
