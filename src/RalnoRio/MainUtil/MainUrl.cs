/*
 * Has no members, so it gives callers no behaviour.
 */
namespace RalnoRio {
    namespace MainUtil {
        internal class MainUrl {
        }
    }
}
