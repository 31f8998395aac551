// Replacement for the studio toolkit's UniqueInstance: a MonoBehaviour whose static Instance is set
// in Awake, followed by the AwakeInstance hook.
using UnityEngine;

namespace OHM.UnityToolkit
{
    public class UniqueInstance<T> : MonoBehaviour where T : UniqueInstance<T>
    {
        public static T Instance { get; private set; }

        static UniqueInstance()
        {
            PlayerLoop.Resetting += () => Instance = null;
        }

        protected void Awake()
        {
            Instance = (T)this;
            AwakeInstance();
        }

        protected virtual void AwakeInstance()
        {
        }
    }
}
