/*
 * Extension methods on IAppParameters that look up fixed string keys through Parameters.Get and
 * turn the raw text into typed settings. Each reader works on its own, so the calls can be made in
 * any order. A missing value falls back to a per-setting default, and so does unparseable text for
 * the numeric readers. The screen and sort-order readers map known strings to enum members. The
 * priority readers split a semicolon-separated list.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using WelriVio.Framework.Parameters;
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
   public static class AppParameterExtentions
   {
      private const string HighPriorityIdsParamName            = "HIGH_PRIORITY_ID";
      private const string LowPriorityIdsParamName             = "LOW_PRIORITY_ID";
      private const string DefaultMobileUserTypeParamName      = "DEFAULT_MOBILE_USER_TYPE";
      private const string MobileInitialScreenParamName        = "MOBILE_INITIAL_SCREEN";
      private const string MobileWorkOrderSortOrderParamName   = "MOBILE_WORK_ORDER_SORT_ORDER";
      private const string SurveyAnswerAlternativesLimitParamName = "SURVEY_ANSWER_ALTERNATIVES_LIMIT";
      private const string PictureMaxDimensionParamName        = "PICTURE_MAX_DIMENSION";
      private const string PictureMaxBytesParamName            = "PICTURE_MAX_BYTES";
      private const string SerialPlanQtyLimitParamName         = "SERIAL_PLAN_QTY_LIMIT";
      private const string ObjectStructureParentLimitParamName = "OBJ_STRUCTURE_PARENT_LIMIT";
      private const string ObjectStructureChildLimitParamName  = "OBJ_STRUCTURE_CHILD_LIMIT";
      /// <summary>
      /// Splits the high-priority parameter into individual ids; see GetPriorityIds for the empty
      /// and unset cases.
      /// </summary>
      public static string[] GetHighPriorityIds(this IAppParameters appParams)
      {
         return GetPriorityIds(appParams, HighPriorityIdsParamName);
      }
      public static string[] GetLowPriorityIds(this IAppParameters appParams)
      {
         return GetPriorityIds(appParams, LowPriorityIdsParamName);
      }
      /// <summary>
      /// Returns the raw parameter text unchanged, including null when the key is unset, and does
      /// no null check on appParams itself.
      /// </summary>
      public static string GetDefaultMobileUserType(this IAppParameters appParams)
      {
         return appParams.Parameters.Get(DefaultMobileUserTypeParamName);
      }

      public static MobileInitialScreen GetMobileInitialScreen(this IAppParameters sysParams)
      {
         if (sysParams == null)
         {
            throw new ArgumentNullException("sysParams");
         }
         var screenParamValue = sysParams.Parameters.Get(MobileInitialScreenParamName);
         if (screenParamValue == null)
         {
            return MobileInitialScreen.Home;
         }
         // Equals is an exact, case-sensitive comparison, so "work orders" or a value with
         // trailing spaces also falls through to Home.
         if (screenParamValue.Equals("Work Orders"))
         {
            return MobileInitialScreen.WorkOrders;
         }
         return MobileInitialScreen.Home;
      }

      public static SortingType GetMobileWorkOrderSortOrder(this IAppParameters sysParams)
      {
         if (sysParams == null)
         {
            throw new ArgumentNullException("sysParams");
         }
         var sortParam = sysParams.Parameters.Get(MobileWorkOrderSortOrderParamName);
         if (sortParam == null)
         {
            return SortingType.DueDate;
         }
         // Matching is exact and case-sensitive, so "wo" or an unknown code returns DueDate, the
         // same as "DATE" or an unset value.
         switch (sortParam)
         {
            case "WO":
               return SortingType.WoNumber;
            case "PRIORITY":
               return SortingType.Priority;
            case "TYPE":
               return SortingType.WorkType;
            case "OBJECT":
               return SortingType.Object;
            case "DATE":
            default:
               return SortingType.DueDate;
         }
      }
      public static int GetSurveyAnswerAlternativesLimit(this IAppParameters sysParams)
      {
         if (sysParams == null)
         {
            throw new ArgumentNullException("sysParams");
         }
         var altLimitParamValue = sysParams.Parameters.Get(SurveyAnswerAlternativesLimitParamName);
         if (altLimitParamValue == null)
         {
            return 0;
         }
         int result;
         // TryParse accepts any Int32, including zero and negatives: "25" gives 25 and "-5" gives
         // -5. Text that is not a number, or that overflows Int32, gives the default of 0 instead.
         if (Int32.TryParse(altLimitParamValue, out result))
         {
            return result;
         }
         return 0;
      }
      public static int GetSerialPlanQtyLimit(this IAppParameters sysParams)
      {
         if (sysParams == null)
         {
            throw new ArgumentNullException("sysParams");
         }
         var qtyLimitParamValue = sysParams.Parameters.Get(SerialPlanQtyLimitParamName);
         if (qtyLimitParamValue == null)
         {
            // With no configured value the quantity limit is 1000, and unparseable text at 111
            // gets the same 1000.
            return 1000;
         }
         int result;
         if (Int32.TryParse(qtyLimitParamValue, out result))
         {
            return result;
         }
         return 1000;
      }
      public static int GetObjectStructureParentLimit(this IAppParameters sysParams)
      {
         if (sysParams == null)
         {
            throw new ArgumentNullException("sysParams");
         }
         var parentLimitParamValue = sysParams.Parameters.Get(ObjectStructureParentLimitParamName);
         if (parentLimitParamValue == null)
         {
            // The parent and child structure limits both default to 3 when the value is missing or
            // unparseable.
            return 3;
         }
         int result;
         if (Int32.TryParse(parentLimitParamValue, out result))
         {
            return result;
         }
         return 3;
      }
      public static int GetObjectStructureChildLimit(this IAppParameters sysParams)
      {
         if (sysParams == null)
         {
            throw new ArgumentNullException("sysParams");
         }
         var childLimitParamValue = sysParams.Parameters.Get(ObjectStructureChildLimitParamName);
         if (childLimitParamValue == null)
         {
            return 3;
         }
         int result;
         if (Int32.TryParse(childLimitParamValue, out result))
         {
            return result;
         }
         return 3;
      }
      /// <summary>
      /// Shared by both priority readers; priorityId is the parameter key to read, not an id value.
      /// </summary>
      private static string[] GetPriorityIds(this IAppParameters appParams, string priorityId)
      {
         if (appParams == null)
         {
            throw new ArgumentNullException("appParams");
         }
         var idString = appParams.Parameters.Get(priorityId);
         if (idString == null)
         {
            // Treating an unset parameter as empty makes the split yield an empty array rather
            // than throwing on null.
            idString = String.Empty;
         }
         // Empty entries are dropped but entries are not trimmed: "1;;3;" gives ["1","3"], while
         // "1; 2" gives ["1"," 2"].
         return idString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      }
   }
}
