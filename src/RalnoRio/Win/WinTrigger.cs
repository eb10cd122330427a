/*
 * Declares an internal class with no members or behavior.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RalnoRio.Win
{
    class WinTrigger
    {

    }
}
