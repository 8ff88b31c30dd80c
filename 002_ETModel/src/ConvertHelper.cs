/*
 * Copies an array into a new array of the derived type T, casting each element; an element that is
 * not a T throws InvalidCastException.
 */
namespace ETModel
{
    public static class ConvertHelper
    {

        public static T[] ConvertArray<T,K>(K[] origin) where T:K
        {
            T[] target = new T[origin.Length];
            for (int i = 0; i < origin.Length; i++)
            {
                target[i] = (T)origin[i];
            }
            return target;
        }
    }
}
