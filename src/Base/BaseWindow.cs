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
            System.Windows.Controls.ControlTemplate res = ((System.Windows.Controls.ControlTemplate)(System.Windows.Application.Current.Resources["BaseWindowStyle"]));
            System.Windows.Controls.Button min = ((System.Windows.Controls.Button)(res.FindName("btnMiniScreen", this)));
            min.Click += this.MinButton_Click;
            System.Windows.Controls.Button maxBtn = ((System.Windows.Controls.Button)(res.FindName("btnSwitchScreen", this)));
            maxBtn.Click += this.MaxButton_Click;
            System.Windows.Controls.Button turn = ((System.Windows.Controls.Button)(res.FindName("btnCloseWindow", this)));
            turn.Click += this.CloseButton_Click;
            System.Windows.Controls.Border frame = ((System.Windows.Controls.Border)(res.FindName("titlebar", this)));
            frame.MouseMove += this.TitleBar_MouseMove;
            frame.MouseLeftButtonDown += (sender, e) => {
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

        private void BaseWindow_Loaded(object e, System.Windows.RoutedEventArgs o) {
            this.InitializeEvent();
        }

        private void MinButton_Click(object e, System.Windows.RoutedEventArgs o) {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void MaxButton_Click(object e, System.Windows.RoutedEventArgs o) {
            this.WindowState = ((this.WindowState == System.Windows.WindowState.Normal) ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal);
        }

        private void CloseButton_Click(object e, System.Windows.RoutedEventArgs o) {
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
