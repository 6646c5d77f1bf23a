/// <summary>
/// 普通单例: 第一次 Get 时创建
/// </summary>
public class Singleton<T> where T : new()
{
    private static T _instance;

    public static T Get()
    {
        if (_instance == null)
            _instance = new T();
        return _instance;
    }
}
