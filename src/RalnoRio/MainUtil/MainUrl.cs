namespace RalnoRio {
    namespace MainUtil {
        internal class MainUrl {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public MainUrl() {
            }
        }
    }
}
