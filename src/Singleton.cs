/// <summary>
/// Creates one T lazily with new T() on the first Instance read, then returns that same object.
/// </summary>
class Singleton<T> where T : class, new()
{
    private static T instance;
    public static T Instance { get { return instance ?? (instance = new T()); } }
}
