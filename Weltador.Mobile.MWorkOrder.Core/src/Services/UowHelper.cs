namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    /// <summary>
    /// The domain whose unit of work holds an object's data.
    /// </summary>
    public enum UowGroupType
    {
        Common,
        Site
    }

    public static class UowHelper
    {
        /// <summary>
        /// An object registered at a site belongs to that site's domain; without a site or code it
        /// is in the common one.
        /// </summary>
        public static UowGroupType GetDomainForObjectInContract(string code, string contract)
        {
            return string.IsNullOrEmpty(code) || string.IsNullOrEmpty(contract) ? UowGroupType.Common : UowGroupType.Site;
        }
    }
}
