/*
 * Keeps device-local settings in memory, keyed by (path, name), loaded once from the
 * LocalProfileValue table when the profile is constructed. Reads are answered only from that
 * in-memory copy. Writes go to the database first, and the copy is updated after the submit
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Framework.Profiles
{
  public class LocalProfile : Profile, ILocalProfile
  {
    private readonly IDataContextProvider _dataContextProvider;
    /// <summary>
    /// Replaced as a whole by LoadSettings, and changed in place by SetValue after each successful
    /// submit.
    /// </summary>
    private Dictionary<Tuple<string, string>, string> _values = new Dictionary<Tuple<string, string>, string>();    

    public LocalProfile(IDataContextProvider dataContextProvider)
    {
      _dataContextProvider = dataContextProvider;
      LoadSettings();
    }

    /// <summary>
    /// Fills a new dictionary and then swaps it in, so the old contents stay in place until the
    /// read finishes. If two rows share a path and name, the later row wins.
    /// </summary>
    private void LoadSettings()
    {
      var table = _dataContextProvider.CreateDataContext().GetTable<LocalProfileValue>();
      var values = new Dictionary<Tuple<string, string>, string>();

      foreach (var row in table)
      {
        values[Tuple.Create(row.Path, row.Name)] = row.Value;
      }

      _values = values;
    }

    /// <summary>
    /// Updates the matching row if one exists and inserts one otherwise. If SubmitChanges throws,
    /// the cache line below is skipped, so memory and the table still agree.
    /// </summary>
    protected override void SetValue(string path, string name, string value)
    {
      var context = _dataContextProvider.CreateDataContext();
      var table = context.GetTable<LocalProfileValue>();
      var settingsValue = table.FirstOrDefault(x => x.Path == path && x.Name == name);

      if (settingsValue != null)
      {
        table.Attach(settingsValue);
        settingsValue.Value = value;
      }
      else
      {
        settingsValue = new LocalProfileValue();
        settingsValue.Path = path;
        settingsValue.Name = name;
        settingsValue.Value = value;
        table.InsertOnSubmit(settingsValue);
      }

      context.SubmitChanges(false);
      _values[Tuple.Create(path, name)] = value;
    }

    /// <summary>
    /// Returns null for an unknown key. Rows written by other data contexts after construction are
    /// not seen here.
    /// </summary>
    protected override string GetValue(string path, string name)
    {
      string value;
      if (_values.TryGetValue(Tuple.Create(path, name), out value))
      {
        return value;
      }

      return null;
    }

  }
}
