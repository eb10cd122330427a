// Stand-in for the MCElf.Ui.Controls library: only the members this launcher uses.
// The controls keep the plain WPF look of their base classes. Declaring the namespace
// MCElf.Ui.Controls.WPF.Controls also declares MCElf.Ui.Controls, which TheMCLELF.cs imports.

using System.Windows.Controls;

namespace MCElf.Ui.Controls.WPF.Controls
{
    public class XButton : Button
    {
    }

    public class XButtonAdd : Button
    {
    }

    public class XButtonDownload : Button
    {
    }

    public class XButtonSearch : Button
    {
    }

    /// <summary>A CheckBox, so ToggleButton.Checked triggers in XAML reach it.</summary>
    public class XCheckBox : CheckBox
    {
    }

    /// <summary>A TextBox, since handlers cast the sender to TextBox.</summary>
    public class XTextBox : TextBox
    {
    }
}
