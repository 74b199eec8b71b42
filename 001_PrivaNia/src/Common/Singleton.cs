/*
 * Lazily creates one T with its parameterless constructor the first time Instance is read, and
 * returns that object on every later read. The static field belongs to each closed generic type,
 * so every T gets its own.
 */
namespace PrivaNia.Common
{
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
