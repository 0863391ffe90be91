/*
 * Extension helpers for Android widgets: they read and write a TimePicker's hour and minute, place
 * a child view so it is mirrored under right-to-left layout, and find the Activity behind a view
 * or context by unwrapping ContextWrapper layers.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using AndroidX.Core.View;
using Java.Lang;
using Class = Java.Lang.Class;
using Exception = System.Exception;
using StringBuilder = System.Text.StringBuilder;

namespace Android.Widget
{
    public static class WidgetExtensions
    {
        public static void SetTime(this TimePicker timePicker, TimeSpan timeOfDay)
        {
            // Hour and Minute exist only from API 23, so older devices use the CurrentHour and
            // CurrentMinute Integer properties; any seconds or days in timeOfDay are dropped.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                timePicker.Hour = timeOfDay.Hours;
                timePicker.Minute = timeOfDay.Minutes;
            }
            else
            {
                timePicker.CurrentHour = new Integer(timeOfDay.Hours);
                timePicker.CurrentMinute = new Integer(timeOfDay.Minutes);
            }
        }

        public static TimeSpan GetTime(this TimePicker timePicker)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                return new TimeSpan(timePicker.Hour, timePicker.Minute, 0);
            }
            else
            {
                // Seconds are always zero because the picker holds only hour and minute.
                return new TimeSpan((int)timePicker.CurrentHour, (int)timePicker.CurrentMinute, 0);
            }
        }

        public static void LayoutChild(this View parent, View child, int l, int t, int r, int b, int parentWidth)
        {
            bool rtl = ViewCompat.GetLayoutDirection(parent) == ViewCompat.LayoutDirectionRtl;
            if (rtl)
            {
                int width = r - l;
                // The span is mirrored across the parent: with parentWidth 100, l 10 and r 30,
                // width is 20, newLeft is 70, and the child spans 70 to 90.
                int newLeft = parentWidth - l - width;
                child.Layout(newLeft, t, newLeft + width, b);
            }
            else
            {
                child.Layout(l, t, r, b);
            }
        }

        public static Activity GetCurrentActivity(this View view)
        {
            var context = view.Context;
            if (context == null)
                return null;
          
            return context.GetCurrentActivity();
        }

        public static Activity GetCurrentActivity(this Context context)
        {
            // Activity is itself a ContextWrapper, so it is caught inside the loop; a context that
            // is not a wrapper, or a null BaseContext, ends the loop and yields null.
            while (context is ContextWrapper)
            {
                if (context is Activity)
                    return context as Activity;

                context = ((ContextWrapper)context).BaseContext;
            }

            return null;
        }
    }
}
