using UnityEngine;

/// <summary>
/// MonoBehaviour 单例: 先找场景中的实例, 没有则新建一个跨场景保留的对象
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Get()
    {
        // Unity null: a destroyed instance is looked up again.
        if (_instance == null)
        {
            _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                _instance = go.AddComponent<T>();
                DontDestroyOnLoad(go);
            }
        }
        return _instance;
    }
}
