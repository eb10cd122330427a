namespace RalnoRio {
    namespace MainUtil {
        internal class MainUrl {

            public MainUrl() {
            }
        }
    }
}
