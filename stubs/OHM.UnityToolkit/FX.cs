// Replacement for the studio toolkit's FX: an effect template that plays a copy of itself somewhere.
using UnityEngine;

namespace OHM.UnityToolkit
{
    public class FX : MonoBehaviour
    {
        public FX PlayInstance(Transform at, Transform parent)
        {
            var fx = Instantiate(this, at.position, Quaternion.identity, parent);
            fx.gameObject.SetActive(true);
            foreach (var particles in fx.GetComponentsInChildren<ParticleSystem>())
            {
                particles.Play();
            }
            return fx;
        }

        public static void TryPlayInstance(FX fx, Transform at)
        {
            if (fx != null)
            {
                fx.PlayInstance(at, null);
            }
        }
    }
}
