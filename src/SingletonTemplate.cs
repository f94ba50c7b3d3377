using UnityEngine;

/// <summary>
/// Base of the game's one-per-game components. instance is the scene's component of type T; when
/// there is none, one is made on a new object that survives scene changes.
/// </summary>
public class SingletonTemplate<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            // A destroyed component compares equal to null, so a singleton whose scene was
            // unloaded is looked up or made again.
            if (_instance == null)
            {
                T[] found = FindObjectsOfType<T>();
                if (found.Length > 0)
                {
                    _instance = found[0];
                }
                else
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    _instance = holder.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
