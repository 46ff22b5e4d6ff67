using System;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.CompilerServices;
using MoreLinq;
using System.Reactive.Linq;

namespace RenveFen.Utilities
{
    public static class ObservableUtils
    {
        /*
            Use this method when you need to subscribe your weak event handler to an observable exposed by
            a class you don't own, or is otherwise encapsulated by the class you are developing.

            You should very rarely need it; if you own the class, add a weak notify method instead.

            The easiest way to use this method is by making sure handler is a closure, and onNext
            refers to a static method (chances are ReSharper will restructure your code for you).

            Here is a contrived example, but it shows how to get around the "If onNext refers to a method on handler, then it
            is not weak" issue:

            someWindow.Events().Closing.SubscribeWeakly(closingEventArgs, (args, e) => args.Cancel = e.Cancel);
        */

        public static IDisposable SubscribeWeakly<T, THandler>(this IObservable<T> observable, THandler handler, Action<THandler, T> onNext)
            where THandler : class
        {
            try
            {
                // Only this weak reference to the handler is captured, so the observable does not
                // keep the handler alive.
                var handlerReference = new WeakReference(handler);
                // A delegate bound to an instance keeps that instance reachable through Target, so
                // only static methods or non-capturing lambdas are accepted; otherwise the weak
                // reference would give no benefit.
                if (onNext.Target != null && !IsNonCapturingClosure(onNext.Target))
                {
                    throw new ArgumentException(
                        "onNext must refer to a static method, or else the subscription will still hold a strong reference to target");
                }

                // This is declared and set to null first so the lambda can capture the variable
                // and dispose its own subscription.
                IDisposable subscription = null;
                subscription = observable.Subscribe(item =>
                {
                    // Once the handler has been collected, the next item ends the subscription
                    // instead of being delivered. Until an item arrives, the subscription itself
                    // stays alive.
                    if (!(handlerReference.Target is THandler validHandler))
                    {
                        subscription.Dispose();
                        return;
                    }
                    onNext(validHandler, item);
                });
                return subscription;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private static bool IsNonCapturingClosure(object target)
        {
            var type = target.GetType();
            return type.IsDefined(typeof(CompilerGeneratedAttribute), false)
                && type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length == 0;
        }

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ObservableUtils));
    }
}
