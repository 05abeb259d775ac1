using System;
using Privevex.Noah.RemoteHost.Server.Properties;

namespace Privevex.Noah.RemoteHost.Utils
{
    static class Helper
    {
        /// <summary>
        /// The main server's details as set in the settings: its cloud reference.
        /// </summary>
        public static Object[] GetMainServerDetails()
        {
            return new Object[] { Settings.Default.CloudRef };
        }

        /// <summary>
        /// The cloud reference within the main server's details, or null when none is set.
        /// </summary>
        public static string CloudRef(Object[] details)
        {
            var cloudRef = details[0] as string;
            return String.IsNullOrEmpty(cloudRef) ? null : cloudRef;
        }
    }
}
