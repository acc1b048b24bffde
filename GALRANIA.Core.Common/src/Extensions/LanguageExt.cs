/*
 * Small Option and Either types with extensions that branch on them, plus helpers that accept a
 * null sequence for mapping and iterating, and helpers for parsing integers and disposing objects.
 * An Option keeps its value in Case and whether it is present in Result; Prelude<T>.Some and None
 * build one, and the extensions read Result to decide whether to run the callback. Either works
 * the same way, with ResultIsRight choosing between CaseRight and CaseLeft. Several helpers return
 * their input unchanged so that calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALRANIA.Core.Common.Extensions
{
    public static class LanguageExt
    {
        public static bool IsSome<T>(this Option<T> opt)
        {
            return opt.Result;
        }

        public static bool IsNone<T>(this Option<T> opt)
        {
            return !opt.Result;
        }

        public static R IfSome<T, R>(this Option<T> opt, Func<T, R> func)
            where R : new()
        {
            // Fallback result: for the listed numeric and bool types it is default(R), e.g. 0 or
            // false; for other types a new R() is built on each call. An empty option or a null
            // func result returns this value.
            var defValue = new Type[]
            {
                typeof(int), typeof(bool), typeof(double), typeof(decimal), typeof(short), typeof(long), typeof(string)
            }.Contains(typeof(R))
                ? default(R)
                : new R();
            if (!opt.Result)
                return defValue;

            var res = func(opt.Case);
            return res == null ? defValue : res;
        }

        public static void IfNone<T>(this Option<T> opt, Action action)
        {
            if (!opt.Result)
                action?.Invoke();
        }

        public static async Task<R> IfSomeAsync<T, R>(this Option<T> opt, Func<T, Task<R>> func)
            where R : new()
        {
            var defValue = new Type[]
            {
                typeof(int), typeof(bool), typeof(double), typeof(decimal), typeof(short), typeof(long), typeof(string)
            }.Contains(typeof(R))
                ? default(R)
                : new R();
            // Same fallback as IfSome: func is not called when the option is empty, and a null
            // from the awaited task is replaced by the fallback.
            return !opt.Result ? defValue : await func(opt.Case) ?? defValue;
        }

        public static async Task IfNoneAsync<T>(this Option<T> opt, Func<Task> func)
        {
            if (!opt.Result)
                await func();
        }

        public static Option<T> Some<T>(this Option<T> opt, Action<T> action)
        {
            if (opt.Result)
                action(opt.Case);

            return opt;
        }

        /// <summary>
        /// Runs the action when the option is empty and passes it Case, which is default(T) for an
        /// option made by Prelude&lt;T&gt;.None.
        /// </summary>
        public static Option<T> None<T>(this Option<T> opt, Action<T> action)
        {
            if (!opt.Result)
                action(opt.Case);

            return opt;
        }

        public static async Task<Option<T>> SomeAsync<T>(this Option<T> opt, Func<T, Task> func)
        {
            if (opt.Result)
                await func(opt.Case);

            return opt;
        }

        public static async Task NoneAsync<T>(this Option<T> opt, Func<T, Task> func)
        {
            if (!opt.Result)
                await func(opt.Case);
        }

        // Either
        public static Either<L, R> RightOption<L, R>(this Either<L, R> opt, Action<R> action)
        {
            // The same Either comes back whether or not the action ran, so a LeftOption call can
            // follow; a null action is skipped.
            if (opt.ResultIsRight)
                action?.Invoke(opt.CaseRight);

            return opt;
        }

        public static void LeftOption<L, R>(this Either<L, R> opt, Action<L> action)
        {
            if (!opt.ResultIsRight)
                action?.Invoke(opt.CaseLeft);
        }

        public static async Task<Either<L, R>> RightOptionAsync<L, R>(this Either<L, R> opt, Func<R, Task> func)
        {
            // A null func gives no task, so a completed task is awaited in its place instead of
            // failing.
            if (opt.ResultIsRight)
                await (func?.Invoke(opt.CaseRight)??Task.CompletedTask);

            return opt;
        }

        public static async Task LeftOptionAsync<L, R>(this Either<L, R> opt, Func<L, Task> func)
        {
            if (!opt.ResultIsRight)
                await (func?.Invoke(opt.CaseLeft) ?? Task.CompletedTask);
        }

        public static IEnumerable<R> Map<T, R>(this IEnumerable<T> seq, Func<T, R> func)
        {
            // A null sequence gives an empty list; otherwise every result is computed now into a
            // list, not lazily.
            return seq == null ? new List<R>() : seq.Select(func).ToList();
        }

        public static void Iter<T>(this IEnumerable<T> seq, Action<int, T> action, Func<int, T, bool> breakCondition = null)
        {
            var ind = 0;
            if (seq != null && seq.Any())
                foreach (var t in seq)
                {
                    // The break test sees the current index and item before the action runs, so
                    // the matching item is not processed; e.g. for [a, b, c] with the test index
                    // == 2, only a and b reach the action.
                    if (breakCondition != null && breakCondition(ind, t))
                        break;
                    action(ind, t);
                    ind++;
                }
        }

        public static async Task IterAsync<T>(this IEnumerable<T> seq, Func<int, T, Task> func, Func<bool> breakCondition = null)
        {
            var index = 0;
            if (seq != null && seq.Any())
                foreach (var t in seq)
                {
                    // This break test takes no arguments and runs before each item; each func is
                    // awaited before the next item starts.
                    if (breakCondition?.Invoke() ?? false)
                        break;
                    await func(index, t);
                    index++;
                }
        }

        public static Option<int> ParseInt(this string value)
        {
            // "42" gives Some(42); "4x" or a null string gives None.
            return int.TryParse(value, out var rval) ? Prelude<int>.Some(rval) : Prelude<int>.None();
        }

        public static void Use<T>(this T obj, Action<T> action) where T : IDisposable
        {
            // The object is disposed after the action, also when the action throws.
            using (obj)
            {
                action(obj);
            }
        }
    }

    public struct Option<T>
    {
        public T Case { get; set; }

        public bool Result { get; set; }

        public Option(T @case)
        {
            this.Case = @case;
            // Result stays false here; Prelude<T>.Some sets it to true after construction.
            this.Result = false;
        }
    }

    public struct Either<L, R>
    {
        public L CaseLeft { get; set; }

        public R CaseRight { get; set; }
        public bool ResultIsRight { get; set; }
    }

    public static class Prelude<L, R>
    {
        public static Either<L, R> SomeLeft(L value)
        {
            return new Either<L, R>
            {
                CaseLeft = value,
                ResultIsRight = false
            };
        }

        public static Either<L, R> SomeRight(R value)
        {
            return new Either<L, R>
            {
                CaseRight = value,
                ResultIsRight = true
            };
        }
    }

    public static class Prelude<T>
    {
        public static Option<T> Some(T value)
        {
            return new Option<T>(value) {Result = true};
        }

        public static Option<T> None()
        {
            return new Option<T>
            {
                Result = false,
                Case = default(T)
            };
        }
    }
}
