/*
 * Compares and hashes struct values, meant for enums, through LINQ expression trees that are built
 * and compiled inside each call.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ETModel
{
    public class EnumComparer<T> : IEqualityComparer<T> where T : struct
    {//内部利用系统提供的相等比较器进行相等比较
        public bool Equals(T first, T second)
        {
            // A new lambda for first == second is compiled on every call and nothing is cached, so
            // each comparison pays the full compile cost.
            var paramFirst = Expression.Parameter(typeof(T), "first");
            var paramSecond = Expression.Parameter(typeof(T), "second");
            return Expression
                .Lambda<Func<T, T, bool>>(
                    Expression.Equal(paramFirst, paramSecond),
                    paramFirst, paramSecond).Compile()
                .Invoke(first, second);
        }
        //内部利用系统提供的hash计算提供器进行hash值计算
        public int GetHashCode(T instance)
        {
            // The hash is the value converted to Int32, so two values that are equal as integers
            // always hash the same.
            var paramInstance = Expression.Parameter(typeof(T), "instance");
            //转化为Int32是因为枚举型的基础类型是Int32
            return Expression
                .Lambda<Func<T, int>>(
                    Expression.Convert(paramInstance, typeof(Int32)),
                    paramInstance).Compile()
                .Invoke(instance);
        }
    }
}
