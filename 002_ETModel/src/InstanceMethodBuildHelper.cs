/*
 * Turns a MethodInfo into a typed Func that takes one T argument and returns TReturnValue. The
 * Func is either bound to a given instance, or open so that the instance is passed as its first
 * argument.
 */
using System;
using System.Reflection;

namespace ETModel
{
    public static class InstanceMethodBuildHelper<T, TReturnValue>
    {
        /// <summary>
        /// 创建一个含入口参数的实例方法委托
        /// </summary>
        /// <typeparam name="TInstanceType">实例类型</typeparam>
        /// <param name="instance">类的实例</param>
        /// <param name="method">方法元数据</param>
        public static Func<T, TReturnValue> CreateInstanceMethod<TInstanceType>(TInstanceType instance, MethodInfo method)
        {
            if (instance == null)
            {
                 throw new ArgumentNullException("instance");
            }
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            // The instance becomes the delegate's target, so the Func takes only the method's T
            // parameter; a method whose signature does not fit makes CreateDelegate throw
            // ArgumentException.
            return (Func<T, TReturnValue>)(method.CreateDelegate(typeof(Func<T, TReturnValue>), instance));
        }
        //创建一个含入口参数的类方法委托 
        public static Func<TInstanceType, T, TReturnValue> CreateMethod<TInstanceType>(MethodInfo method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            // No target is bound, so for an instance method the first Func argument is the object
            // to call it on.
            return (Func<TInstanceType, T, TReturnValue>)(method.CreateDelegate(typeof(Func<TInstanceType, T, TReturnValue>)));
        }
    }
}
