/*
 * Connects a plugin's WPF user control to host code through property names the control publishes
 * itself. InitializePluginData reads the control's list of published names, caches a dependency
 * property descriptor for each one the control really has, and attaches a change handler to
 * CommitValue. SetPropertyValue and GetPropertyValue then read and write the control through that
 * cache. A CommitValue change raises OnCommitValueChanged with the plugin name and the new value.
 * InitializePluginData has to run first: until it does, the setter does nothing and the getter
 * returns null.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrimerelFisher.Foundation.Acquisition;

#endregion

namespace BrimerelFisher.Foundation.VIExtension {
#region Public Abstract Class - DeviceUserControlDataBindingBase

  public abstract class DeviceUserControlDataBindingBase  {

  #region Private Member Declarations

    /// <summary>
    /// Maps each published property name to its descriptor; filled only by InitializePluginData and
    /// read by the accessors and the CommitValue handler.
    /// </summary>
    private Dictionary<string, DependencyPropertyDescriptor> _dependencyPropertyDescriptorsCollection = new Dictionary<string, DependencyPropertyDescriptor>();

  #endregion

  #region Protected Properties

    protected UserControl DeviceUserControl {
      get;
      set;
    }

  #endregion

  #region Public Properties

    public Dictionary<string, DependencyPropertyDescriptor> DependencyPropertyDescriptors {
      get {
        return _dependencyPropertyDescriptorsCollection;
      }
      set {
        _dependencyPropertyDescriptorsCollection = value;
      }
    }

  #endregion

  #region Constructors

    protected DeviceUserControlDataBindingBase() {
    }
  #endregion

  #region Public Methods

    public abstract void InitializePluginData(string pluginName, UserControl control);
  #endregion

  }
#endregion

#region Public Class - DeviceUserControlDataBinding

  public class DeviceUserControlDataBinding : DeviceUserControlDataBindingBase {

  #region Event Declarations

    /// <summary>
    /// Name of the control property whose value is the list of property names to register.
    /// </summary>
    private const string PublicPropertiesValueString = "PublicPropertiesValue";
    private const string CommitValueString = "CommitValue";

    /// <summary>
    /// True while the CommitValue change handler should be attached to the control.
    /// </summary>
    private bool _commitValueChangedHooked;

    /// <summary>
    /// Starts with a no-op handler, so raising it works even with no subscribers.
    /// </summary>
    public event EventHandlerTemplate<string, string> OnCommitValueChanged = (pluginName, newValue) => { return; };
  #endregion

  #region Public Properties

    public string PluginName {
      get;
      set;
    } 

  #endregion

  #region Constructors


  #endregion

  #region Public Methods


    public override void InitializePluginData (string pluginName, UserControl control) {
      if (string.IsNullOrEmpty (pluginName) || control == null) {
        return;
      }

      PluginName = pluginName;

      DependencyObject obj = (DependencyObject) control;
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties (obj);
      // Returning here leaves DeviceUserControl unset, so the accessors stay inert.
      if (0 >= properties.Count) {
        return;
      }

      DeviceUserControl = control;

      // Continues only when the control exposes a property with this name.
      if (!properties.Contains (properties [PublicPropertiesValueString])) {
        return;
      }

      DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty (properties [PublicPropertiesValueString]);
      // The published value must be a List<string>; the cast fails for any other type.
      List<string> publicPropertiesValue = (List<string>) control.GetValue (dependencyPropertyDescriptor.DependencyProperty);
      if (0 >= publicPropertiesValue.Count) {
        return;
      }

      foreach (string publicPropertyValue in publicPropertiesValue) {
        if (!properties.Contains (properties [publicPropertyValue])) {
          continue;
        }

        DependencyPropertyDescriptor metaData = DependencyPropertyDescriptor.FromProperty (properties [publicPropertyValue]);
        if (metaData != null && metaData.DependencyProperty != null) {
          if (publicPropertyValue.CompareTo (CommitValueString) == 0) {
            // Unloaded detaches the handler, and Loaded reattaches it only while the flag is still
            // set. Loaded removes the handler before adding it, so repeated loads never attach it
            // twice.
            metaData.AddValueChanged (control, NotifyCommitValueChanged);
            _commitValueChangedHooked = true;
            control.Unloaded += (s, e) => metaData.RemoveValueChanged (control, NotifyCommitValueChanged);
            control.Loaded += (s, e) => {
              if (_commitValueChangedHooked) {
                metaData.RemoveValueChanged (control, NotifyCommitValueChanged);
                metaData.AddValueChanged (control, NotifyCommitValueChanged);
              }
            };
          }

          // Dictionary.Add throws if a name repeats in the list, or if the same name is registered
          // again by a second call.
          DependencyPropertyDescriptors.Add (publicPropertyValue, metaData);
        }
      }
    }

    /// <summary>
    /// If CommitValue is not data bound, the handler detaches itself after the first change. It
    /// also clears the flag, so a later Loaded does not reattach it. The event is still raised with
    /// the current value cast to string.
    /// </summary>
    private void NotifyCommitValueChanged (object sender, EventArgs arg) {
      if (!DependencyPropertyDescriptors.ContainsKey (DeviceUserControlDataBinding.CommitValueString)) {
        return;
      }

      DependencyObject dependencyObject = (DependencyObject) sender;
      if (!BindingOperations.IsDataBound (dependencyObject, DependencyPropertyDescriptors[DeviceUserControlDataBinding.CommitValueString].DependencyProperty)
          && DependencyPropertyDescriptors[DeviceUserControlDataBinding.CommitValueString] != null) {
        DependencyPropertyDescriptors[DeviceUserControlDataBinding.CommitValueString].RemoveValueChanged (dependencyObject,
                                                                                                           NotifyCommitValueChanged);
        _commitValueChangedHooked = false;
      }

      if (this.OnCommitValueChanged != null) {
        this.OnCommitValueChanged (PluginName, (string) GetPropertyValue (DeviceUserControlDataBinding.CommitValueString));
      }
    }

    public void SetPropertyValue(string dependencyPropertyName, object value) {
      // Silently ignored when the control is not set, the name is empty, or the name was never
      // registered.
      if (DeviceUserControl!=null && !string.IsNullOrEmpty (dependencyPropertyName) && DependencyPropertyDescriptors.ContainsKey (dependencyPropertyName)) {
        DeviceUserControl.SetValue (DependencyPropertyDescriptors[dependencyPropertyName].DependencyProperty, value);
      }
    }

    /// <summary>
    /// Returns null in the same cases the setter ignores, and also when the property itself holds
    /// null.
    /// </summary>
    public object GetPropertyValue(string dependencyPropertyName) {
      object value = null;
      if (DeviceUserControl != null && !string.IsNullOrEmpty (dependencyPropertyName) && DependencyPropertyDescriptors.ContainsKey (dependencyPropertyName)) {
        value = DeviceUserControl.GetValue (DependencyPropertyDescriptors [dependencyPropertyName].DependencyProperty);
      }
      return value;
    }
  #endregion

  }
#endregion

}
