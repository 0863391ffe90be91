/*
 * Shows a never-editable text field that mirrors a ComputedString's value. Assigning
 * ComputedString moves the ValueChanged handler from the old instance to the new one and copies
 * the current value. Each later ValueChanged copies it again, and a null ComputedString gives a
 * null Value.
 */
using WelriVio.Framework.Data;
using WelriVio.UI.Fields;
using System;

namespace WelriVio.Framework.UI.Forms
{
  internal class ComputedField : TextField
  {
    private ComputedString _computedString;

    public ComputedString ComputedString
    {
      get => _computedString;
      set
      {
        // Captured before SetProperty overwrites the field, so the handler can still be detached
        // from the previous instance.
        var oldValue = _computedString;
        // The swap runs only when SetProperty reports a change, so assigning the same instance
        // again does not subscribe twice.
        if (SetProperty(ref _computedString, value))
          OnComputedStringChanged(oldValue, value);
      }
    }

    public ComputedField()
    {
      Editability = FieldEditability.Never;
    }

    private void OnComputedStringChanged(ComputedString oldValue, ComputedString newValue)
    {
      if (oldValue != null)
      {
        oldValue.ValueChanged -= ComputedStringValueChanged;
      }
      if (newValue != null)
      {
        newValue.ValueChanged += ComputedStringValueChanged;
      }
      Value = ComputedString?.Value;
    }

    private void ComputedStringValueChanged(object sender, EventArgs e)
    {
      Value = ComputedString?.Value;
    }
  }
}
