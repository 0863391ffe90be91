/*
 * A map pushpin view model that extends LocationItem with a title, a description, a background
 * brush, visibility flags and the work-order summaries the pin stands for. The constructors take a
 * sequence of ExecutionInstanceSummary or a single one, and copy the coordinates and distance from
 * that summary or from the sequence's first one. Each picks a background by passing the summary's
 * Objstate through a shared colour converter. DetailVisibility and CustomTemplateVisibility are
 * opposite views of one field, so code that changes the field must announce both. Most setters
 * notify only when the value actually changes.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Converters;
using WelriVio.UI;
using WelriVio.UI.Summaries;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
   public class PushpinItem : LocationItem
   {
      /// <summary>
      /// Static, so every pushpin shares one converter instance.
      /// </summary>
      private static ExecutionInstanceStateToColourValueConverter _converter = new ExecutionInstanceStateToColourValueConverter();
      private Visibility _detailVisibility;
      /// <summary>
      /// Navigation starts hidden, while _detailVisibility starts at the enum default, which is
      /// Visible.
      /// </summary>
      private Visibility _navigationVisibility = Visibility.Collapsed;
      private ExecutionInstanceSummary _eiDetail;
      private ObservableCollection<ExecutionInstanceSummary> _eiDetails = new ObservableCollection<ExecutionInstanceSummary>();
      private string _title;
      private string _description;
      private SolidColorBrush _background;
      private SummaryDef _itemDetail;
      private double _distance;

      public String Title
      {
         get { return _title; }
         set
         {
            if (_title != value)
            {
               _title = value;
               this.OnPropertyChanged(() => this.Title);

               // A new title collapses the detail through the field directly, so only
               // CustomTemplateVisibility, now Visible, is announced, and no DetailVisibility
               // notice goes out.
               this._detailVisibility = Visibility.Collapsed;
               this.OnPropertyChanged(() => this.CustomTemplateVisibility);
            }
         }
      }

      public String Description
      {
         get { return _description; }
         set
         {
            if (_description != value)
            {
               _description = value;
               this.OnPropertyChanged(() => this.Description);
            }
         }
      }

      public SolidColorBrush Background
      {
         get { return _background; }
         set
         {
            if (this._background != value)
            {
               this._background = value;
               this.OnPropertyChanged(() => this.Background);
            }
         }
      }

      public Visibility CustomTemplateVisibility
      {
         // Always the opposite of DetailVisibility: when the detail is Visible the custom template
         // is Collapsed, and the reverse.
         get { return this.DetailVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible; }
      }

      public Visibility DetailVisibility
      {
         get { return this._detailVisibility; }
         set
         {
            if (this._detailVisibility != value)
            {
               this._detailVisibility = value;
               this.OnPropertyChanged(() => this.DetailVisibility);
               // The derived property has no field of its own, so its notice has to be raised here
               // alongside the real one.
               this.OnPropertyChanged(() => this.CustomTemplateVisibility);
            }
         }
      }

      public Visibility NavigationVisibility
      {
         get { return this._navigationVisibility; }
         set
         {
            if (this._navigationVisibility != value)
            {
               this._navigationVisibility = value;
               this.OnPropertyChanged(() => this.NavigationVisibility);
            }
         }
      }
      public SummaryDef ItemDetail
      {
         get { return this._itemDetail; }
         set
         {
            // Comparison and notification go through SetProperty, with the name passed as a
            // string.
            this.SetProperty(ref this._itemDetail, value, "ItemDetail");
         }
      }

      public ExecutionInstanceSummary EiDetail
      {
         get { return _eiDetail; }
         set
         {
            if (_eiDetail != value)
            {
               _eiDetail = value;
               this.OnPropertyChanged(() => this.EiDetail);
            }
         }
      }

      public ObservableCollection<ExecutionInstanceSummary> EiDetails
      {
         get { return _eiDetails; }
         set
         {
            if (_eiDetails != value)
            {
               _eiDetails = value;
               this.OnPropertyChanged(() => this.EiDetails);
            }
         }
      }

      public double Distance
      {
         get { return _distance; }
         set
         {
            if (_distance != value)
            {
               _distance = value;
               this.OnPropertyChanged(() => this.Distance);
            }
         }
      }

      public PushpinItem(IEnumerable<ExecutionInstanceSummary> workOrderDetails)
      {
         // The sequence is copied first and then read again by FirstOrDefault, so it is enumerated
         // twice.
         this.EiDetails = new ObservableCollection<ExecutionInstanceSummary>(workOrderDetails);
         EiDetail = workOrderDetails.FirstOrDefault();
         // An empty sequence leaves coordinates, distance and background unset, but the detail is
         // still made visible below.
         if (EiDetail != null)
         {
            SetupLatLong(EiDetail.ActiveWorkOrder.Latitude, EiDetail.ActiveWorkOrder.Longitude);
            Distance = EiDetail.Distance;
            // Without a row there is no state to convert, so Background stays null.
            if (EiDetail.ExecutionInstanceRow != null)
            {
               // Only the state is passed to the converter; if its result is not a
               // SolidColorBrush, the cast yields null.
               Background = _converter.Convert(EiDetail.ExecutionInstanceRow.Objstate, null, null, null) as SolidColorBrush;
            }
         }
         DetailVisibility = Visibility.Visible;
      }

      /// <summary>
      /// Chains to the coordinate constructor first, so the summary's nullable latitude and
      /// longitude are applied before anything else; a null summary throws while those arguments
      /// are read.
      /// </summary>
      public PushpinItem(ExecutionInstanceSummary workOrderDetail)
         : this(workOrderDetail.ActiveWorkOrder.Latitude, workOrderDetail.ActiveWorkOrder.Longitude)
      {
         EiDetail = workOrderDetail;
         this.Distance = workOrderDetail.Distance;
         if (EiDetail.ExecutionInstanceRow != null)
         {
            Background = _converter.Convert(EiDetail.ExecutionInstanceRow.Objstate, null, null, null) as SolidColorBrush;
         }
         // Ends in the same state as the collection constructor, with the detail shown and the
         // custom template hidden.
         DetailVisibility = Visibility.Visible;
      }

      public PushpinItem(double? latitude, double? longitude)
      {
         // Set the lat and long
         SetupLatLong(latitude, longitude);
      }

      /// <summary>
      /// Each coordinate is copied only when it has a value, so (null, 12.5) sets Longitude alone
      /// and leaves Latitude at its inherited default.
      /// </summary>
      private void SetupLatLong(double? latitude, double? longitude)
      {
         if (latitude.HasValue)
         {
            Latitude = latitude.Value;
         }
         if (longitude.HasValue)
         {
            Longitude = longitude.Value;
         }
      }
   }
}
