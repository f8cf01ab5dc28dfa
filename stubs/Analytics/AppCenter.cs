// Stand-in for Microsoft AppCenter's entry point (Microsoft.AppCenter.AppCenter.Start).
// Nothing is sent anywhere: the start is printed to standard output.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Prints which services were started; the app secret is not printed.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            var names = services == null ? "" : string.Join(", ", services.Where(s => s != null).Select(s => s.Name));
            Console.WriteLine("[AppCenter] Start(" + names + ")");
        }
    }
}
