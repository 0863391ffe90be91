/*
 * Pairs a branding property type with its string value; both stay settable after construction.
 */
namespace WelriVio.UI.Services
{
  public class BrandingProperty
  {
    public BrandingProperty(BrandingPropertyType propertyType, string value)
    {
      PropertyType = propertyType;
      Value = value;
    }

    public BrandingPropertyType PropertyType { get; set; }
    public string Value { get; set; }
  }
}
