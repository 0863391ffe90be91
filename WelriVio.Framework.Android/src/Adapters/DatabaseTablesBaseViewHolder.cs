/*
 * Base view holder for database table rows. The constructor subscribes to the item view's Click,
 * and OnClick reports the holder's current AdapterPosition to OnClickAction. Subclasses supply the
 * cell-adding and reset logic.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;

namespace WelriVio.Framework.UI.Adapters
{
   public abstract class DatabaseTablesBaseViewHolder : RecyclerView.ViewHolder
   {
      #region Properties

      protected View ContainerLayout { get; set; }
      protected Context Context { get; set; }
      public Action<int> OnClickAction { get; set; }

      #endregion

      #region Initialization

      protected DatabaseTablesBaseViewHolder(View itemView) : base(itemView)
      {
         ContainerLayout = itemView;
         ContainerLayout.Click += OnClick;
         Context = ContainerLayout.Context;
      }

      #endregion

      #region Events Handling

      public void OnClick(object sender, EventArgs args)
      {
         // The position is read at click time, so it follows moves in the adapter. Nothing happens
         // if no action is set.
         OnClickAction?.Invoke(AdapterPosition);
      }

      #endregion

      #region Public Methods

      public abstract void AddNewRow(string columnName, string columnValue);
      public abstract void PrepareForReuse();
      /// <summary>
      /// By default this does nothing, so a subclass that does not override it ignores the shading.
      /// </summary>
      public virtual void SetBackgroundColor(Color color)
      {

      }

      #endregion
   }
}
