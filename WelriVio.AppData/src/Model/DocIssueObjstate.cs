/*
 * Five state strings held as static readonly fields rather than constants. ApprovalInProgress
 * holds the spaced text "Approval In Progress", so compare against the field, not its name.
 */
using System;

namespace WelriVio.AppData.Model
{
   public static class DocIssueObjstate
   {
      public static readonly string Preliminary = "Preliminary";
      public static readonly string ApprovalInProgress = "Approval In Progress";
      public static readonly string Approved = "Approved";
      public static readonly string Released = "Released";
      public static readonly string Obsolete = "Obsolete";
   }
}
