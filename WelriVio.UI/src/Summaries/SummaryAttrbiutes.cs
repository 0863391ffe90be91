using WelriVio.Utility;
using System;
using System.Reflection;

namespace WelriVio.UI.Summaries
{
    /// <summary>
    /// This replaces the SummaryClassNodeAttribute. Apply to summary classes to 
    /// indicate for which class it is generating a summary.
    /// Generates a metadata class annotated with the SummaryLayout attribute for the 
    /// type T to which this is applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class SummaryAttribute : Attribute
    {
        /// <summary>
        /// Set to a type that derives from ISummaryBuilder<> to customise the
        /// building of the summary. Specifically you want to build the summaries
        /// for each object in a repeating series.
        /// </summary>
        public Type BuilderType { get; set; }

    }

    /// <summary>
    /// Marks a static layout method of a class annotated with the Summary Attribute.
    /// Only the properties marked as SummaryItems and SummaryRowItems will be displayed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SummaryLayoutAttribute : Attribute
    {
        /// <summary>
        /// The name of the summary layout to generate
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Specify a varient for the template, that is appended to the Layout Name
        /// </summary>
        public string Variant { get; set; }
    }

    /// <summary>
    /// Add this to a property to indicate that this should be shown in the summary
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class SummaryItemAttribute : Attribute
    {
        /// <summary>
        /// The display name of the property. 
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The resource type that contains the display name, usually the current precompiled type
        /// Only used when NameResourceKey is not null.
        /// </summary>
        public Type NameResourceType { get; set; }

        /// <summary>
        /// The key in the resource that will return the localised name from the NameResourceType
        /// </summary>
        public string NameResourceKey { get; set; }

        /// <summary>
        /// Gets the localised name of the summaryitem
        /// </summary>
        /// <returns></returns>
        public string GetLocalisedName()
        {
            // The resource lookup needs both a type and a non-empty key. Otherwise the literal
            // Name is returned, and it may be null.
            if (NameResourceType != null && !string.IsNullOrEmpty(NameResourceKey))
            {
                // The key is used as a property name on the resource type.
                PropertyInfo p = TypeHelper.GetPropertyInfo(NameResourceType, NameResourceKey);
                // A key that names no property falls through to Name, so a mistyped key shows the
                // fallback text and raises no error.
                if (p != null)
                {
                    // The property value is cast to string, so a resource property of any other
                    // type throws InvalidCastException.
                    return (string)p.GetValue(NameResourceType.DeclaringType, null);
                }
            }
            return Name;
        }
    }

    /// <summary>
    /// Use the SummaryRowItemAttribute in place of the SummaryItemAttribute for properties which should 
    /// be displayed on a single row instead of vertically.  The Uid and DisplayName are ignored for RowItems
    /// as the group name is used by the metadata class to genarate the summary item hence only one attribute
    /// is allowed per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class SummaryRowItemAttribute : Attribute
    {
        /// <summary>
        /// This denotes that the property should be displayed on its own row.  The first property to define a row (by
        /// using the SummaryRowItem attribute and arranging the items vertically rather than horizontally)
        /// requires that GroupName attribute property is populated with a string(Uid is not supported 
        /// in this implementation would involve the resource dictionaries).This defines the "group" for all rowitems that define a row.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Each row should be sorted from most important to least and this defines the property that is used to identify
        /// the group, its beleived that for UMA problem each row will only have 2 or 3 items hence this defines the major property
        /// for a row, this is used to return the summary item from the MainColumnModel in case of failure to find a label etc
        /// </summary>
        public bool IsPrimary { get; set; }

        /// <summary>
        /// Defines the set of possibles types that could be used in this row
        /// </summary>
        public System.Type[] PossibleTypes { get; set; }

        /// <summary>
        /// The resource type that contains the display name GroupName, usually the current precompiled type
        /// Only used when GroupNameResourceKey is not null.
        /// </summary>
        public Type GroupNameResourceType { get; set; }
        /// <summary>
        /// The key in the resource that will return the localised name from the NameResourceType
        /// </summary>
        public string GroupNameResourceKey { get; set; }

        /// <summary>
        /// Gets the localised name of the group if this is defined.
        /// </summary>
        /// <returns></returns>
        public string GetLocalisedGroupName()
        {
            // Follows the same rules as GetLocalisedName. Both the type and a non-empty key are
            // required before any resource lookup.
            if (GroupNameResourceType != null && !string.IsNullOrEmpty(GroupNameResourceKey))
            {
                PropertyInfo p = TypeHelper.GetPropertyInfo(GroupNameResourceType, GroupNameResourceKey);
                // A key that matches no property falls back to GroupName and raises no error.
                if (p != null)
                {
                    // The cast requires the resource property to hold a string.
                    return (string)p.GetValue(GroupNameResourceType.DeclaringType, null);
                }
            }
            // Returns the literal GroupName, which may be null when only the resource settings
            // were supplied.
            return GroupName;
        }
    }
}
