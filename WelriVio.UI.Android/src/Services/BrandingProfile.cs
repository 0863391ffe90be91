using System.Collections.Generic;
using WelriVio.Utility;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// The colors a branding gives to screen elements.
    /// </summary>
    public class BrandingProfile
    {
        public Dictionary<BrandElement, UmaColor> ElementColorDetails { get; } = new Dictionary<BrandElement, UmaColor>();
    }
}
