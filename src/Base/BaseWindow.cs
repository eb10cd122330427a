namespace Base {
    public class BaseWindow : System.Windows.Window {

        public BaseWindow() {
            this.InitializeStyle();
            // The template parts are looked up only on Loaded, because the named parts of the
            // style's template do not exist before the template is applied.
            this.Loaded += this.BaseWindow_Loaded;
        }

        private void InitializeEvent() {
            // This assumes the application resources hold a ControlTemplate named BaseWindowStyle
            // with the four named parts used here. If any part is missing, FindName returns null
            // and the event hookup throws.
            System.Windows.Controls.ControlTemplate template = ((System.Windows.Controls.ControlTemplate)(System.Windows.Application.Current.Resources["BaseWindowStyle"]));
            System.Windows.Controls.Button minBtn = ((System.Windows.Controls.Button)(template.FindName("btnMiniScreen", this)));
            minBtn.Click += this.MinButton_Click;
            System.Windows.Controls.Button maxBtn = ((System.Windows.Controls.Button)(template.FindName("btnSwitchScreen", this)));
            maxBtn.Click += this.MaxButton_Click;
            System.Windows.Controls.Button closeBtn = ((System.Windows.Controls.Button)(template.FindName("btnCloseWindow", this)));
            closeBtn.Click += this.CloseButton_Click;
            System.Windows.Controls.Border titleBar = ((System.Windows.Controls.Border)(template.FindName("titlebar", this)));
            titleBar.MouseMove += this.TitleBar_MouseMove;
            titleBar.MouseLeftButtonDown += (sender, e) => {
                // Double-clicking the title bar goes through the maximize button's Click, so it
                // toggles in the same way as pressing the button.
                if ((e.ClickCount >= 2)) {
                    maxBtn.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
            };
        }

        private void InitializeStyle() {
            this.Style = ((System.Windows.Style)(System.Windows.Application.Current.Resources["window"]));
        }

        private void BaseWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.InitializeEvent();
        }

        private void MinButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void MaxButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.WindowState = ((this.WindowState == System.Windows.WindowState.Normal) ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal);
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.Close();
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            // DragMove may only be called while the left button is down; otherwise it throws.
            if ((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)) {
                this.DragMove();
            }
        }
    }
}
