using UnityEngine;

/// <summary>
/// A MonoBehaviour made on first use on its own object "[TypeName]", kept across scene loads.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance = null;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("[" + typeof(T).Name + "]");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<T>();
            }
            return m_instance;
        }
    }
}
