/*
 * Builds forms and summary definitions from the UI meta model and attaches each to a group of the
 * roaming profile, so that user layouts are stored per form, or per type, layout name and variant.
 * Summary definitions are cached per (type, layout name), and later variant changes or designer
 * edits are copied into the cached object rather than replacing it. Designer access is read from
 * permissions once, in the constructor. Layout variants default to "Regular" and can be overridden
 * by subclasses.
 */
using System;
using System.Collections.Generic;
using WelriVio.Framework.Profiles;
using WelriVio.UI.Forms;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using WelriVio.UI.Model;
using System.Threading.Tasks;
using System.Linq;
using WelriVio.Framework.Security;

namespace WelriVio.Framework.UI
{
  public partial class UiController : IUiController, ISummaryDefController
  {
    private const string FormsPath = "Forms";
    private const string SummariesPath = "Summaries";

    private readonly IUiMetaModel _uiMetaModel;
    private readonly IRoamingProfile _roamingProfile;
    private readonly bool _isDesignerAllowed;
    /// <summary>
    /// The cache can hold null for types that SummaryDefBuilder cannot handle. Cached objects are
    /// updated in place, so callers that hold a reference see the changes.
    /// </summary>
    private readonly Dictionary<Tuple<Type, string>, SummaryDef> _summaryDefCache = new Dictionary<Tuple<Type, string>, SummaryDef>();

    public UiController(IUiMetaModel uiMetaModel, IRoamingProfile roamingProfile, IPermissions permissions)
    {
      _uiMetaModel = uiMetaModel;
      _roamingProfile = roamingProfile;
      // Read once, so a later ReloadPermissions does not change designer access for this instance.
      _isDesignerAllowed = permissions.CanUseDesigner();
    }

    /// <summary>
    /// The form's settings live under Forms/&lt;formName&gt; in the roaming profile.
    /// </summary>
    public FormBuilder<T> CreateFormBuilder<T>(T dataContext, string formName)
    {
      var form = new Form();
      form.LayoutVariant = GetFormLayoutVariant();
      form.Profile = GetFormProfile(formName);
      form.IsDesignerAllowed = _isDesignerAllowed;
      return new FormBuilder<T>(_uiMetaModel, form, dataContext);
    }

    private ISettings GetFormProfile(string formName)
    {
      return _roamingProfile.Settings
        .GetSubGroup(FormsPath)
        .GetSubGroup(formName);
    }

    public SummaryDef GetSummaryDef(Type type, string layoutName = null)
    {
      // Normalizes null and "" to "Default", so both share one cache entry.
      if (string.IsNullOrEmpty(layoutName)) layoutName = "Default";

      SummaryDef summaryDef;
      var key = Tuple.Create(type, layoutName);

      // TryGetValue also succeeds for a cached null, so a type with no builder is not retried.
      if (!_summaryDefCache.TryGetValue(key, out summaryDef))
      {
        summaryDef = CreateSummaryDef(type, false, layoutName);
        _summaryDefCache[key] = summaryDef;
      }

      return summaryDef;
    }

    /// <summary>
    /// Returns null when no builder exists for the type. The variant is resolved before the profile
    /// lookup, so the profile group matches the LayoutVariant recorded on the result.
    /// </summary>
    private SummaryDef CreateSummaryDef(Type type, bool includeDesignerItems, string layoutName = null, string layoutVariant = null)
    {
      var builder = SummaryDefBuilder.Create(_uiMetaModel, type);
      if (builder == null) return null;

      if (string.IsNullOrEmpty(layoutVariant))
        layoutVariant = GetSummaryDefLayoutVariant();

      var profile = GetSummaryDefProfile(type, layoutName, layoutVariant);
      var itemDef = builder.CreateSummaryDef(layoutName, layoutVariant, includeDesignerItems, profile);
      itemDef.LayoutName = layoutName;
      itemDef.LayoutVariant = layoutVariant;
      return itemDef;
    }

    /// <summary>
    /// Acts only on a cached, non-null definition whose variant differs from the requested one. It
    /// rebuilds that definition for the new variant and copies the items into the existing object.
    /// </summary>
    public void UpdateSummaryDefVariant(Type type, string layoutName = null, Orientation? desiredOrientation = null)
    {
      if (string.IsNullOrEmpty(layoutName)) layoutName = "Default";

      SummaryDef summaryDef;
      var key = Tuple.Create(type, layoutName);

      if (_summaryDefCache.TryGetValue(key, out summaryDef) && summaryDef != null)
      {
        var desiredVariant = GetSummaryDefLayoutVariant(desiredOrientation);

        if (summaryDef.LayoutVariant != desiredVariant)
        {
          var newDef = CreateSummaryDef(type, false, layoutName, desiredVariant);
          summaryDef.LayoutVariant = desiredVariant;
          summaryDef.UpdateItems(newDef);
        }
      }
    }

    private ISettings GetSummaryDefProfile(Type type, string layoutName, string layoutVariant)
    {
      // Callers normalize layoutName to "Default" first. For example, type Order, layout "Default"
      // and a null variant give the group Summaries/Order/Default/Regular.
      if (string.IsNullOrEmpty(layoutName)) throw new ArgumentException("layoutName");
      return _roamingProfile.Settings
        .GetSubGroup(SummariesPath)
        .GetSubGroup(type.Name)
        .GetSubGroup(layoutName)
        .GetSubGroup(string.IsNullOrEmpty(layoutVariant) ? "Regular" : layoutVariant);
    }

    /// <summary>
    /// Returns false without designer permission, or when no variant yields a definition. Otherwise
    /// it builds one definition per designer variant with designer items included and shows them.
    /// Only if the designer returns true is each definition saved to its own profile group, and the
    /// cached definition refreshed from the one with the matching variant.
    /// </summary>
    public async Task<bool> OpenSummaryDefDesigner(Type type, string layoutName = null, IEnumerable<object> exampleItems = null)
    {
      if (!_isDesignerAllowed) return false;

      if (string.IsNullOrEmpty(layoutName))
        layoutName = "Default";

      var variants = GetDesignerLayoutVariants();

      var defs = new List<SummaryDef>();
      foreach (var variant in variants)
      {
        var itemDef = CreateSummaryDef(type, true, layoutName, variant);
        if (itemDef != null) defs.Add(itemDef);
      }

      if (!defs.Any()) return false;

      var result = await ShowSummaryDefDesigner(defs, exampleItems);
      if (result)
      {
        foreach (var def in defs)
        {
          var profile = GetSummaryDefProfile(type, layoutName, def.LayoutVariant);
          def.SaveToProfile(profile);
        }

        SummaryDef cachedDef;
        var key = Tuple.Create(type, layoutName);
        if (_summaryDefCache.TryGetValue(key, out cachedDef))
        {
          foreach (var def in defs)
          {
            if (cachedDef.LayoutVariant == def.LayoutVariant)
            {
              cachedDef.UpdateItems(def);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// The base implementation ignores desiredOrientation and always returns "Regular".
    /// </summary>
    protected virtual string GetFormLayoutVariant(Orientation? desiredOrientation = null)
    {
      return "Regular";
    }

    protected virtual string GetSummaryDefLayoutVariant(Orientation? desiredOrientation = null)
    {
      return "Regular";
    }

    /// <summary>
    /// Each variant returned here gets its own definition and profile group in
    /// OpenSummaryDefDesigner.
    /// </summary>
    protected virtual IEnumerable<string> GetDesignerLayoutVariants()
    {
      return new[] { "Regular" };
    }

    public bool IsDesignerAllowed { get { return _isDesignerAllowed; } }
  }
}
