/*
 * Base for profiles that expose stored settings as a tree of groups addressed by '/'-separated
 * paths. Each group is a lightweight object that holds only its path and forwards Get and Set to
 * the owning profile's abstract GetValue and SetValue. Subclasses decide how each (path, name)
 * pair is stored.
 */
using System;
using WelriVio.Utility;

namespace WelriVio.Framework.Profiles
{
  public abstract class Profile
  {
    protected const Char GroupSeperator = '/';

    public ISettings Settings { get; private set; }

    protected Profile()
    {
      Settings = new SettingsGroup(this, string.Empty);
    }

    protected abstract void SetValue(string path, string name, string value);

    protected abstract string GetValue(string path, string name);

    private class SettingsGroup : ISettings, IParameters
    {
      private Profile _profile;
      private string _path;

      public SettingsGroup(Profile profile, string path)
      {
        _profile = profile;
        _path = path;

        // The root group's path is "/", while groups made by GetSubGroup carry no leading or
        // trailing separator.
        if (string.IsNullOrEmpty(_path)) _path = GroupSeperator.ToString();
      }

      /// <summary>
      /// Joins the trimmed paths with a single '/'. For example, the root "/" trims to "", so
      /// GetSubGroup("Forms") gives "Forms", and a further GetSubGroup("/Edit/") gives
      /// "Forms/Edit". A null path throws.
      /// </summary>
      public ISettings GetSubGroup(string path)
      {
        if (path == null) throw new ArgumentNullException("path");

        var left = _path.Trim(GroupSeperator);
        var right = path.Trim(GroupSeperator);
        var subPath = string.IsNullOrEmpty(left) ? right : string.Join(GroupSeperator.ToString(), left, right);

        return new SettingsGroup(_profile, subPath);
      }
      IParameters IParameters.GetSubGroup(string path)
      {
        return GetSubGroup(path);
      }

      public void Set(string name, string value)
      {
        _profile.SetValue(_path, name, value);
      }
      public string Get(string name)
      {
        return _profile.GetValue(_path, name);
      }
    }


  }
}
