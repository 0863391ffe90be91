namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A time type role of the user, marked as default when it comes from the user's primary
    /// resource group.
    /// </summary>
    public class TimeTypeUserRole
    {
        public MobileTimeTypeRoleRow MobileTimeTypeRole { get; set; }
        public bool IsDefaultRole { get; set; }
    }
}
