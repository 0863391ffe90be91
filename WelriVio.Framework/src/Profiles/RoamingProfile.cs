/*
 * Holds settings that combine base rows (Owner false) with user rows (Owner true), where a user
 * value overrides the base value for the same section and entry. Both sets are loaded into memory
 * at construction and on ReloadProfile. Writes always replace the user row, update memory and then
 * request a sync if a sync controller was supplied. Paths are stored with their leading and
 * trailing '/' removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace WelriVio.Framework.Profiles
{
  public class RoamingProfile : Profile, IRoamingProfile
  {
    private readonly IDataContextProvider _dataContextProvider;
    /// <summary>
    /// Base values: rows with Owner false, used only when no user value exists.
    /// </summary>
    private Dictionary<Tuple<string, string>, string> _baseValues = new Dictionary<Tuple<string, string>, string>();
    /// <summary>
    /// User values: rows with Owner true. SetValue adds to these, and they win in GetValue.
    /// </summary>
    private Dictionary<Tuple<string, string>, string> _userValues = new Dictionary<Tuple<string, string>, string>();
    private readonly ISyncController _syncController;

    /// <summary>
    /// The sync controller is an optional Unity dependency; when it is absent, writes are not
    /// followed by a sync request.
    /// </summary>
    public RoamingProfile(IDataContextProvider dataContextProvider, [OptionalDependency] ISyncController syncController = null)
    {
      _dataContextProvider = dataContextProvider;
      _syncController = syncController;
      LoadSettings();
    }

    private void LoadSettings()
    {
      var table = _dataContextProvider.CreateDataContext().GetTable<RoamingProfileValue>();
      var baseValues = new Dictionary<Tuple<string, string>, string>();
      var userValues = new Dictionary<Tuple<string, string>, string>();

      foreach (var row in table)
      {
        if (row.Owner)
        {
          userValues[Tuple.Create(row.ProfileSection, row.ProfileEntry)] = row.ProfileValue;
        }
        else
        {
          baseValues[Tuple.Create(row.ProfileSection, row.ProfileEntry)] = row.ProfileValue;
        }
      }

      _baseValues = baseValues;
      _userValues = userValues;
    }

    /// <summary>
    /// Rebuilds both dictionaries from the table, which picks up rows changed outside this
    /// instance, for example base rows brought in by a sync.
    /// </summary>
    public void ReloadProfile()
    {
      LoadSettings();
    }

    protected override void SetValue(string path, string name, string value)
    {
      // Normalizes the path so it matches the form that GetValue looks up.
      path = PathToFullPath(path);

      var context = _dataContextProvider.CreateDataContext();
      var table = context.GetTable<RoamingProfileValue>();

      var existingValue = table.FirstOrDefault(x => x.ProfileSection == path && x.ProfileEntry == name && x.Owner);
      // Deletes the old user row and inserts a new one in the same submit. This respects the
      // unique index on section, entry and owner.
      if (existingValue != null) table.DeleteOnSubmit(existingValue);

      var newValue = new RoamingProfileValue();
      newValue.Owner = true;
      newValue.ProfileSection = path;
      newValue.ProfileEntry = name;
      newValue.ProfileValue = value;
      table.InsertOnSubmit(newValue);

      context.SubmitChanges(true);
      // Runs only after the submit returns, so a failed submit changes neither the cache nor the
      // sync state.
      _userValues[Tuple.Create(path, name)] = value;
      if (_syncController != null) _syncController.RequestSync();
    }

    protected override string GetValue(string path, string name)
    {
      // Looks up the user value first and falls back to the base value. It returns null when
      // neither exists.
      path = PathToFullPath(path);
      string value;
      if (_userValues.TryGetValue(Tuple.Create(path, name), out value))
      {
        return value;
      }
      if (_baseValues.TryGetValue(Tuple.Create(path, name), out value))
      {
        return value;
      }

      return null;
    }

    /// <summary>
    /// Trims separators, so the root "/" becomes "" and "/Forms/Edit/" becomes "Forms/Edit".
    /// </summary>
    private string PathToFullPath(string path)
    {
      return path.Trim(GroupSeperator);
    }

  }
}
