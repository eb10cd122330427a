// Stand-in for the MahApps.Metro library: only the members this launcher uses.
// The controls keep the plain WPF look of their base classes.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>Base class of every launcher window.</summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>Progress bar set through Value, IsIndeterminate, Minimum and Maximum.</summary>
    public class MetroProgressBar : ProgressBar
    {
    }

    /// <summary>Busy indicator. It only stores IsActive, which XAML sets; nothing is drawn.</summary>
    public class ProgressRing : Control
    {
        // XAML sets False where a ring must start idle, so a ring is active by default.
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(true));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
