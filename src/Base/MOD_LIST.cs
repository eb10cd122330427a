/*
 * Pairs a mod list state with the JSON object that describes that list entry.
 */
using Newtonsoft.Json.Linq;

namespace Base
{
    class MOD_LIST
    {
        private ModListStateType _type;
        private JObject _json;
        public ModListStateType type { get { return _type; } set { _type = value; } }
        public JObject json { get { return _json; } set { _json = value; } }
    }
}
