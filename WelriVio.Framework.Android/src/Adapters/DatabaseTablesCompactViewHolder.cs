/*
 * Shows a database record as a compact table in a recycled list item. Each AddNewRow call inflates
 * a name and value row and appends it to the item's TableLayout. PrepareForReuse empties and
 * unshades that table before the holder is filled again.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace WelriVio.Framework.UI.Adapters
{
   public class DatabaseTablesCompactViewHolder : DatabaseTablesBaseViewHolder
   {
      #region Properties

      /// <summary>
      /// Hides the base property with a typed view; the getter casts, so a base value that is not a
      /// TableLayout throws InvalidCastException.
      /// </summary>
      protected new TableLayout ContainerLayout
      {
         get { return (TableLayout)base.ContainerLayout; }
         set { base.ContainerLayout = value; }
      }

      #endregion

      #region Initialization

      public DatabaseTablesCompactViewHolder(View itemView) : base(itemView)
      {
         // Replaces the item view with its inner TableLayout, so shading and rows apply to that
         // table.
         ContainerLayout = itemView.FindViewById<TableLayout>(Resource.Id.ContainerLayout);
      }

      #endregion

      #region Public Methods

      public override void PrepareForReuse()
      {
         // Clears shading and rows so a recycled holder shows nothing of its previous item.
         ContainerLayout?.SetBackgroundColor(Color.Transparent);
         (ContainerLayout)?.RemoveAllViews();
      }

      public override void AddNewRow(string columnName, string columnValue)
      {
         var inflater = LayoutInflater.From(Context);
         // The table supplies layout parameters only; attachToRoot is false because the row is
         // added explicitly below.
         var tableRow = (TableRow)inflater.Inflate(Resource.Layout.DatabaseTablesCompactRow, ContainerLayout, false);

         var tvColumnName = tableRow.FindViewById<TextView>(Resource.Id.ColumnName);
         var tvColumnValue = tableRow.FindViewById<TextView>(Resource.Id.ColumnValue);

         tvColumnName.Text = columnName;
         tvColumnValue.Text = columnValue;

         // Inserts after the last existing child, so rows keep their insertion order; an empty
         // table inserts at 0.
         var index = ContainerLayout.ChildCount;

         if (index < 0)
         {
            index = 0;
         }

         ContainerLayout.AddView(tableRow, index);
      }

      public override void SetBackgroundColor(Color color)
      {
         // Shades the table rather than the whole item view.
         ContainerLayout.SetBackgroundColor(color);
      }

      #endregion
   }
}
