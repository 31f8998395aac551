// Replacement for the studio toolkit's SavedDataController: the game's saved data as JSON in
// PlayerPrefs, loaded at first use (or made new and filled), saved at once, on pause and on quit.
using UnityEngine;

namespace OHM.UnityToolkit
{
    public abstract class SavedDataController<T> : MonoBehaviour where T : new()
    {
        const string PrefsKey = "SavedData";

        T savedData;
        bool loaded;

        public T SavedData
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    if (PlayerPrefs.HasKey(PrefsKey))
                    {
                        savedData = JsonUtility.FromJson<T>(PlayerPrefs.GetString(PrefsKey));
                    }
                    else
                    {
                        savedData = new T();
                        FillInitialData(savedData);
                    }
                }
                return savedData;
            }
        }

        protected virtual void FillInitialData(T initialData)
        {
        }

        public void SaveData()
        {
            PlayerPrefs.SetString(PrefsKey, JsonUtility.ToJson(SavedData));
        }

        public void ResetData()
        {
            savedData = new T();
            loaded = true;
            FillInitialData(savedData);
            SaveData();
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                SaveData();
            }
        }

        void OnApplicationQuit()
        {
            SaveData();
        }
    }
}
