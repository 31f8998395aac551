// Replacement for the studio toolkit's VersionUtils: the application's version for debug display.
using UnityEngine;

namespace OHM.UnityToolkit
{
    public static class VersionUtils
    {
        public class VersionData
        {
            public string version;

            public string GetFullDebugVersion()
            {
                return version + " (" + Application.platform + ")";
            }
        }

        public static VersionData GetVersionData()
        {
            return new VersionData { version = Application.version };
        }
    }
}
