/*
 * Lays out one table row as horizontal strips of TextViews inside the container. The item at
 * adapter position 0 also gets a strip of bold column names above its values.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace WelriVio.Framework.UI.Adapters
{
   public class DatabaseTablesRegularViewHolder : DatabaseTablesBaseViewHolder
   {
      #region Fields

      private LinearLayout _headerLayout;
      private LinearLayout _dataLayout;

      #endregion

      #region Properties

      /// <summary>
      /// The base property is hidden by this LinearLayout-typed one, which casts the stored view.
      /// The constructor only accepts a LinearLayout, so the cast holds.
      /// </summary>
      protected new LinearLayout ContainerLayout
      {
         get { return (LinearLayout)base.ContainerLayout; }
         set { base.ContainerLayout = value; }
      }

      #endregion

      #region Initialization

      public DatabaseTablesRegularViewHolder(LinearLayout itemView) : base(itemView)
      {
         ContainerLayout = itemView;
      }

      #endregion

      #region Public Methods

      public override void AddNewRow(string columnName, string columnValue)
      {
         // The header strip is created on the first cell and added to the container before the
         // data strip, so it sits above the values. For row {A:1, B:2} at position 0, the header
         // shows A and B in bold and the data strip shows 1 and 2.
         if (AdapterPosition == 0)
         {
            if (_headerLayout == null)
            {
               _headerLayout = new LinearLayout(Context)
               {
                  Orientation = Orientation.Horizontal
               };

               ContainerLayout.AddView(_headerLayout);
            }

            CreateTextViewWithLayout(_headerLayout, columnName, true);
         }

         // The data strip is created lazily on the first cell of each bind, after PrepareForReuse
         // has cleared it.
         if (_dataLayout == null)
         {
            _dataLayout = new LinearLayout(Context)
            {
               Orientation = Orientation.Horizontal
            };

            ContainerLayout.AddView(_dataLayout);
         }

         CreateTextViewWithLayout(_dataLayout, columnValue);
      }

      private void CreateTextViewWithLayout(LinearLayout parentLayout, string text, bool isHeader = false)
      {
         var inflater = LayoutInflater.From(Context);
         var textView = (TextView)inflater.Inflate(Resource.Layout.DatabaseTablesRegularRow, parentLayout, false);

         textView.Text = text;

         if (isHeader)
         {
            textView.SetTypeface(null, TypefaceStyle.Bold);
         }

         parentLayout.AddView(textView);
      }

      /// <summary>
      /// The strips are nulled so the next AddNewRow builds fresh ones. The container is also
      /// emptied so the detached strips disappear.
      /// </summary>
      public override void PrepareForReuse()
      {
         _dataLayout?.RemoveAllViews();
         _dataLayout = null;

         _headerLayout?.RemoveAllViews();
         _headerLayout = null;

         ContainerLayout?.RemoveAllViews();
      }

      #endregion
   }
}
