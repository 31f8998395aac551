// Stand-in for the ads SDK's settings asset: the A/B tests that are running.
using System.Collections.Generic;
using UnityEngine;

namespace Voodoo.Sauce.Internal
{
    public class VoodooSettings : ScriptableObject
    {
        public List<string> RunningABTests;
    }
}
