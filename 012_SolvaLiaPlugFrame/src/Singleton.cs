/*
 * Gives one shared instance per type T. When threads race, CompareExchange keeps only the first
 * object created and discards the others.
 */
using System.Threading;

namespace SolvaLia.PlugFrame
{
    public static class Singleton<T> where T: class ,new ()
    {
        private static T _Instance = default(T);

        public static T GetInstance()
        {
            if (Singleton<T>._Instance == null)
            {
                Interlocked.CompareExchange(ref _Instance, new T(), null);
            }
            return Singleton<T>._Instance;
        }
    }
}
