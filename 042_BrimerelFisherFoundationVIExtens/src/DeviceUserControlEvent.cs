/*
 * Collects named values for one user control, identified by an id string, in a dictionary callers
 * read through NameValuePairs.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace BrimerelFisher.Foundation.VIExtension {
#region Public Class - DeviceUserControlEvent
  public class DeviceUserControlEvent {

  #region Private Member Declarations

    /// <summary>
    /// Exposed directly by NameValuePairs, so callers can change it without going through Add.
    /// </summary>
    private readonly Dictionary<string, object> _nameValuePairs = new Dictionary<string, object> ();

  #endregion

  #region Public Properties

    public string DeviceUserControlId {
      get;
      set;
    }

    public Dictionary<string, object> NameValuePairs {
      get {
        return _nameValuePairs;
      }
    }

  #endregion

  #region Constructors

    public DeviceUserControlEvent (string deviceUserControlId) {
      DeviceUserControlId = deviceUserControlId;
    }

  #endregion

  #region Public Methods

    /// <summary>
    /// Skips empty names and null values, and overwrites existing names. For example, Add("a", 1)
    /// then Add("a", 2) leaves a = 2.
    /// </summary>
    public void Add (string name, Object value) {
      if (string.IsNullOrEmpty (name) || value == null) {
        return;
      }

      if (_nameValuePairs.ContainsKey (name)) {
        _nameValuePairs [name] = value;
      } else {
        _nameValuePairs.Add (name, value);
      }
    }
  #endregion

  }
#endregion

}
