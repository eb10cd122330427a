using System.Collections.Generic;
using System.Dynamic;

namespace Base
{
    /// <summary>
    /// 由 Json.NET 填充的动态对象, 成员可被 dynamic 读写, 也可被 WPF 绑定
    /// </summary>
    public class DynObject : DynamicObject
    {
        private readonly Dictionary<string, object> m_members = new Dictionary<string, object>();

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return m_members.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return m_members.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            m_members[binder.Name] = value;
            return true;
        }
    }
}
