namespace ETModel
{
    public static class JsonHelper
    {
        /// <summary>
        /// A deep copy (through MongoHelper), so config rows can be changed without touching the
        /// loaded config. Null gives null.
        /// </summary>
        public static T Clone<T>(T t)
        {
            return MongoHelper.Clone(t);
        }
    }
}
