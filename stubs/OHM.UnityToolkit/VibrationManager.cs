// Stand-in for the studio toolkit's VibrationManager (a device service): counts the vibrations asked
// for while vibrations are enabled.
using UnityEngine;

namespace OHM.UnityToolkit.Vibration
{
    public static class VibrationManager
    {
        public enum VibrationType
        {
            SYSTEM_SELECTION,
            SYSTEM_SUCCESS,
            LIGHT_IMPACT
        }

        public static bool Enabled { get; set; } = true;

        public static int Count { get; private set; }

        static VibrationManager()
        {
            PlayerLoop.Resetting += () =>
            {
                Enabled = true;
                Count = 0;
            };
        }

        public static void Vibrate(VibrationType type)
        {
            if (Enabled)
            {
                Count++;
            }
        }
    }
}
