using System.Reflection;

namespace Base
{
    public static class SoftVersion
    {
        public static string GetVersionText()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
