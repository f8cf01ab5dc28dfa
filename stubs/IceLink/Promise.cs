// Stand-in for the video SDK's promises (FM.IceLink Future<T>, PromiseBase<T>, Promise<T>).
// A real, thread-safe promise: Resolve/Reject settle it once; Then/Fail callbacks run at once when it is
// already settled, otherwise on the thread that settles it. Then returns a new future for chaining; a
// rejection runs the step's reject callback and passes on down the chain.
using System;
using System.Collections.Generic;

namespace FM.IceLink
{
    public enum FutureState
    {
        Pending,
        Resolved,
        Rejected
    }

    public abstract class Future<T>
    {
        private readonly object _Lock = new object();
        private readonly List<Action> _Continuations = new List<Action>();
        private FutureState _State = FutureState.Pending;
        private T _Result;
        private Exception _Exception;

        public FutureState State { get { lock (_Lock) { return _State; } } }

        /// <summary>The value it resolved with (default while pending or rejected).</summary>
        public T Result { get { lock (_Lock) { return _Result; } } }

        /// <summary>The exception it was rejected with (null while pending or resolved).</summary>
        public Exception Exception { get { lock (_Lock) { return _Exception; } } }

        protected bool Settle(FutureState state, T result, Exception exception)
        {
            Action[] continuations;
            lock (_Lock)
            {
                if (_State != FutureState.Pending)
                {
                    return false;
                }
                _State = state;
                _Result = result;
                _Exception = exception;
                continuations = _Continuations.ToArray();
                _Continuations.Clear();
            }
            foreach (var continuation in continuations)
            {
                continuation();
            }
            return true;
        }

        private void OnSettled(Action continuation)
        {
            lock (_Lock)
            {
                if (_State == FutureState.Pending)
                {
                    _Continuations.Add(continuation);
                    return;
                }
            }
            continuation();
        }

        /// <summary>On resolve runs resolveAction; on reject runs rejectAction. The returned future settles like this one once the callback ran.</summary>
        public Future<T> Then(Action<T> resolveAction, Action<Exception> rejectAction = null)
        {
            var next = new Promise<T>();
            OnSettled(() =>
            {
                if (State == FutureState.Resolved)
                {
                    try
                    {
                        if (resolveAction != null)
                        {
                            resolveAction(Result);
                        }
                        next.Resolve(Result);
                    }
                    catch (Exception ex)
                    {
                        next.Reject(ex);
                    }
                }
                else
                {
                    RunReject(rejectAction, Exception);
                    next.Reject(Exception);
                }
            });
            return next;
        }

        /// <summary>On resolve starts the next step and settles the returned future as that step does; on reject runs rejectAction and rejects the returned future.</summary>
        public Future<R> Then<R>(Func<T, Future<R>> resolveFunction, Action<Exception> rejectAction = null)
        {
            var next = new Promise<R>();
            OnSettled(() =>
            {
                if (State == FutureState.Resolved)
                {
                    Future<R> step;
                    try
                    {
                        step = resolveFunction(Result);
                    }
                    catch (Exception ex)
                    {
                        next.Reject(ex);
                        return;
                    }
                    if (step == null)
                    {
                        next.Resolve(default(R));
                        return;
                    }
                    step.Then(r => { next.Resolve(r); }, e => { next.Reject(e); });
                }
                else
                {
                    RunReject(rejectAction, Exception);
                    next.Reject(Exception);
                }
            });
            return next;
        }

        /// <summary>Runs rejectAction if this future is rejected. Returns a future that settles like this one.</summary>
        public Future<T> Fail(Action<Exception> rejectAction)
        {
            return Then((Action<T>)null, rejectAction);
        }

        private static void RunReject(Action<Exception> rejectAction, Exception exception)
        {
            if (rejectAction == null)
            {
                return;
            }
            try
            {
                rejectAction(exception);
            }
            catch (Exception ex)
            {
                Unhandled.LogException(ex, "Future -> reject callback");
            }
        }
    }

    public abstract class PromiseBase<T> : Future<T>
    {
        /// <summary>Resolves with every result in order once all resolve; rejects with the first rejection.</summary>
        public static Future<T[]> All(Future<T>[] futures)
        {
            var all = new Promise<T[]>();
            if (futures == null || futures.Length == 0)
            {
                all.Resolve(new T[0]);
                return all;
            }
            var results = new T[futures.Length];
            var remaining = futures.Length;
            var gate = new object();
            for (var i = 0; i < futures.Length; i++)
            {
                var index = i;
                futures[i].Then(result =>
                {
                    bool done;
                    lock (gate)
                    {
                        results[index] = result;
                        remaining--;
                        done = remaining == 0;
                    }
                    if (done)
                    {
                        all.Resolve(results);
                    }
                }, ex =>
                {
                    all.Reject(ex);
                });
            }
            return all;
        }
    }

    public class Promise<T> : PromiseBase<T>
    {
        /// <summary>False when it was already settled.</summary>
        public bool Resolve(T result)
        {
            return Settle(FutureState.Resolved, result, null);
        }

        /// <summary>False when it was already settled.</summary>
        public bool Reject(Exception exception)
        {
            return Settle(FutureState.Rejected, default(T), exception ?? new Exception("Rejected."));
        }
    }
}
