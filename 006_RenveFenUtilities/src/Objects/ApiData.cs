/*
 * Wraps a Dictionary<string, object> behind IDictionary<string, object> and folds keys with
 * ToLowerInvariant before every add, lookup, removal and indexer access. This makes key-based
 * operations case-insensitive, and the stored keys end up lowercase. Every member except the
 * non-generic GetEnumerator uses the same tracing shape: build the parameter names and values, ask
 * the shared static logger whether to trace, record an entry and a Stopwatch timestamp, and run
 * the real operation in a try. On an exception the exception is handed to TraceLeave and rethrown
 * unchanged. On success TraceLeave gets the start and end timestamps and, for members that return
 * something, the result under a null name.
 */
using Obj = System.Object;
using DictStrObjTuple = global::System.Tuple<string, string>;

using System;
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace RenveFen.Utilities.Objects
{
    /// <summary>
    /// Case-folding dictionary: a caller can store under "UserId" and read back with "USERID" or
    /// "userid", because all three fold to "userid". Enumeration, CopyTo and Keys expose the folded
    /// keys, not the caller's original spelling.
    /// </summary>
    public class ApiData : IDictionary<string, Obj>
    {
        /// <summary>
        /// One logger for the whole type, shared by every instance and every member. Each trace
        /// call names the member with a signature-like string such as "Add(String, Object)".
        /// </summary>
        private static readonly global::RenveFen.Tracer.Serilog.Adapters.LoggerAdapter
            Log = global::RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ApiData));
        /// <summary>
        /// Backing store and the only per-instance state. Each write path lowercases its key first,
        /// so the store only ever holds folded keys. That is why every read path must fold its key
        /// the same way before querying it.
        /// </summary>
        private readonly IDictionary<string, Obj> _dictionaryImplementation;

        /// <summary>
        /// Creates an empty instance. The tracing follows the same pattern as every other member,
        /// only with no parameters to report.
        /// </summary>
        public ApiData()
        {
            // Extra logger arguments. Every member passes this same single traceLevel pair,
            // rebuilt as a fresh array at each trace point.
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            // Start timestamp, left at 0 when entry tracing is off. ShouldTrace is asked again at
            // leave time, so if it said no here but yes later, TraceLeave is given a begin of 0
            // instead of a real start.
            long __traceLevel__begin_0 = default;
            // Enter is logged and timing starts only when the logger agrees. Untraced calls skip
            // the TraceEnter work but still pay for building the argument arrays.
            if (Log.ShouldTrace(".ctor()", __traceLevel__args_0, null, null))
            {
                Log.TraceEnter(".ctor()", __traceLevel__args_0, null, null);
                // Raw Stopwatch ticks. Both timestamps are passed to TraceLeave without
                // conversion.
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            // Assigned before the try, so the field is set before anything else in the constructor
            // runs.
            this._dictionaryImplementation = new Dictionary<string, Obj>();

            try
            {

            }
            catch (Exception ___tl__exception)
            {
                // On failure the exception itself is reported under the name "$exception", so
                // TraceLeave sees the error instead of a result.
                var __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                // The args array is rebuilt rather than reused, with the same single traceLevel
                // pair as at entry.
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                // The gate is asked again with the exception included, so whether a failure is
                // traced does not depend on whether the entry was.
                if (Log.ShouldTrace(".ctor()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave(".ctor()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                // A bare rethrow keeps the original exception and its stack trace. The trace
                // wrapper only observes failures and never swallows them.
                throw;
            }
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            // Normal exit. A void member reports no names or values here, only the two timestamps.
            if (Log.ShouldTrace(".ctor()", __traceLevel__args_0, null, null))
            {
                Log.TraceLeave(".ctor()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Copies each entry of values through Add, so keys are folded on the way in. Input keys
        /// that differ only in case, such as "Id" and "ID", fold to the same key, and the second
        /// Add throws ArgumentException, which leaves the constructor after the failure trace. A
        /// null values argument throws NullReferenceException from the foreach.
        /// </summary>
        public ApiData(Dictionary<string, Obj> values)
        {
            // Parameter names and values are parallel arrays: index 0 of one matches index 0 of
            // the other.
            var __traceLevel__names_0 = new[]
            {
                ("values"),
            };
            var __traceLevel__values_0 = new object[]
            {
                values,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            // The entry trace reports the incoming dictionary object itself as the parameter
            // value.
            if (Log.ShouldTrace(".ctor(Dictionary`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter(".ctor(Dictionary`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            // Must be assigned before the loop below, because Add writes into this field and would
            // otherwise dereference null.
            this._dictionaryImplementation = new Dictionary<string, Obj>();

            try
            {
                // Entries are folded and added one at a time. If one fails, those added before it
                // stay in the store. The exception still escapes the constructor, so no caller
                // ever receives the half-filled instance.
                foreach (var item in values)
                {
                    Add(item.Key, item.Value);
                }

            }
            catch (Exception ___tl__exception)
            {
                 // The parameter arrays are overwritten here, since the entry values are no longer
                 // needed once the call has failed.
                 __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                 __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                 __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace(".ctor(Dictionary`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave(".ctor(Dictionary`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                throw;
            }
             __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace(".ctor(Dictionary`2)", __traceLevel__args_0, null, null))
            {
                Log.TraceLeave(".ctor(Dictionary`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns the backing dictionary's own enumerator, so pairs come out with their lowercased
        /// keys. Only obtaining the enumerator is traced; the iteration runs untraced afterwards.
        /// Changing this instance during iteration makes the Dictionary enumerator throw
        /// InvalidOperationException on the next MoveNext.
        /// </summary>
        public IEnumerator<KeyValuePair<string, Obj>> GetEnumerator()
        {
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("GetEnumerator()", __traceLevel__args_0, null, null))
            {
                Log.TraceEnter("GetEnumerator()", __traceLevel__args_0, null, null);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            // The result is held in a local so the trace can report it before it is returned.
            IEnumerator<KeyValuePair<string, Obj>> __traceLevel__returnValue_0;
            try
            {
                __traceLevel__returnValue_0 = this._dictionaryImplementation.GetEnumerator();
            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("GetEnumerator()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave("GetEnumerator()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                throw;
            }
            // A null name marks the return-value slot, setting it apart from named parameters in
            // the leave trace.
            var __traceLevel__names_1 = new string[]
            {
                (null),
            };
            var __traceLevel__values_1 = new object[]
            {
                __traceLevel__returnValue_0,
            };
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("GetEnumerator()", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
            {
                Log.TraceLeave("GetEnumerator()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
            }
            return __traceLevel__returnValue_0;
        }

        /// <summary>
        /// Non-generic path with no tracing at all. Code that enumerates through the non-generic
        /// IEnumerable bypasses the logger, while foreach on ApiData itself binds to the traced
        /// generic method.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)this._dictionaryImplementation).GetEnumerator();
        }

        /// <summary>
        /// Collection-style add used by ICollection&lt;KeyValuePair&gt; callers. It folds the key
        /// and then behaves like Add(string, object).
        /// </summary>
        public void Add(KeyValuePair<string, Obj> item)
        {
            var __traceLevel__names_0 = new[]
            {
                ("item"),
            };
            var __traceLevel__values_0 = new object[]
            {
                item,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            // The pair is reported as given, before its key is folded.
            if (Log.ShouldTrace("Add(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("Add(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            try
            {
                // KeyValuePair is immutable, so a new pair with the folded key replaces the
                // parameter; for example, ("UserId", 5) becomes ("userid", 5). A null key throws
                // NullReferenceException here, before the dictionary sees it.
                item = new KeyValuePair<string, Obj>(item.Key.ToLowerInvariant(), item.Value);
                // A key already present after folding throws ArgumentException from the
                // dictionary, for example adding "A" when "a" exists.
                this._dictionaryImplementation.Add(item);

            }
            catch (Exception ___tl__exception)
            {
                 __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                 __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                 __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("Add(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave("Add(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                throw;
            }
             __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("Add(KeyValuePair`2)", __traceLevel__args_0, null, null))
            {
                Log.TraceLeave("Add(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Empties the store, after which Count reads 0.
        /// </summary>
        public void Clear()
        {
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("Clear()", __traceLevel__args_0, null, null))
            {
                Log.TraceEnter("Clear()", __traceLevel__args_0, null, null);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            try
            {
                this._dictionaryImplementation.Clear();

            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("Clear()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave("Clear()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                throw;
            }
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("Clear()", __traceLevel__args_0, null, null))
            {
                Log.TraceLeave("Clear()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Matches on both key and value. The key is folded first; then the backing dictionary's
        /// ICollection Contains compares the stored value with the default equality comparer. After
        /// Add("Name", "x"), Contains(("NAME", "x")) is true but Contains(("name", "y")) is false.
        /// </summary>
        public bool Contains(KeyValuePair<string, Obj> item)
        {
            var __traceLevel__names_0 = new[]
            {
                ("item"),
            };
            var __traceLevel__values_0 = new object[]
            {
                item,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("Contains(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("Contains(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            bool __traceLevel__returnValue_0;
            try
            {
                // Folded the same way as in Add; without this, a mixed-case key could never match
                // a stored lowercase one.
                item = new KeyValuePair<string, Obj>(item.Key.ToLowerInvariant(), item.Value);
                __traceLevel__returnValue_0 = this._dictionaryImplementation.Contains(item);
            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_1 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_1 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("Contains(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("Contains(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }

                throw;
            }
            var __traceLevel__names_2 = new string[]
            {
                (null),
            };
            var __traceLevel__values_2 = new object[]
            {
                __traceLevel__returnValue_0,
            };
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("Contains(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_2, __traceLevel__values_2))
            {
                Log.TraceLeave("Contains(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_2, __traceLevel__values_2);
            }
            return __traceLevel__returnValue_0;
        }

        /// <summary>
        /// Copies the stored pairs, with lowercased keys, into array starting at arrayIndex. The
        /// backing dictionary's usual ICollection checks apply: a null array, a negative index or
        /// too little room after arrayIndex throws, and the failure is traced and rethrown.
        /// </summary>
        public void CopyTo(KeyValuePair<string, Obj>[] array, int arrayIndex)
        {
            var __traceLevel__names_0 = new[]
            {
                ("array"),
                ("arrayIndex"),
            };
            var __traceLevel__values_0 = new object[]
            {
                array,
                arrayIndex,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            // Both the target array and the start index are reported on entry.
            if (Log.ShouldTrace("CopyTo(KeyValuePair`2[], Int32)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("CopyTo(KeyValuePair`2[], Int32)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            try
            {
                this._dictionaryImplementation.CopyTo(array, arrayIndex);

            }
            catch (Exception ___tl__exception)
            {
                 __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                 __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                 __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("CopyTo(KeyValuePair`2[], Int32)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave("CopyTo(KeyValuePair`2[], Int32)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                throw;
            }
             __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("CopyTo(KeyValuePair`2[], Int32)", __traceLevel__args_0, null, null))
            {
                Log.TraceLeave("CopyTo(KeyValuePair`2[], Int32)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes an entry only when both the folded key and the value match. A matching key with
        /// a different value stays in place and false is returned.
        /// </summary>
        public bool Remove(KeyValuePair<string, Obj> item)
        {
            var __traceLevel__names_0 = new[]
            {
                ("item"),
            };
            var __traceLevel__values_0 = new object[]
            {
                item,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("Remove(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("Remove(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            bool __traceLevel__returnValue_0;
            try
            {
                // Folded for the same reason as in Contains; the value part of the pair is left
                // untouched.
                item = new KeyValuePair<string, Obj>(item.Key.ToLowerInvariant(), item.Value);
                __traceLevel__returnValue_0 = this._dictionaryImplementation.Remove(item);
            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_1 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_1 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("Remove(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("Remove(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }

                throw;
            }
            var __traceLevel__names_2 = new string[]
            {
                (null),
            };
            var __traceLevel__values_2 = new object[]
            {
                __traceLevel__returnValue_0,
            };
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("Remove(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__names_2, __traceLevel__values_2))
            {
                Log.TraceLeave("Remove(KeyValuePair`2)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_2, __traceLevel__values_2);
            }
            return __traceLevel__returnValue_0;
        }

        /// <summary>
        /// Number of stored entries after folding. Setting this["A"] = 1 and then this["a"] = 2
        /// leaves Count at 1, because both writes hit key "a".
        /// </summary>
        public int Count
        {
            get {
                var __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };


                long __traceLevel__begin_0 = default;
                // Even this trivial getter goes through the full gate, so reading Count in a loop
                // pays for the argument-array allocations on every read.
                if (Log.ShouldTrace("get_Count()", __traceLevel__args_0, null, null))
                {
                    Log.TraceEnter("get_Count()", __traceLevel__args_0, null, null);
                    __traceLevel__begin_0 = Stopwatch.GetTimestamp();
                }

                int __traceLevel__returnValue_0;
                try
                {
                    __traceLevel__returnValue_0 = this._dictionaryImplementation.Count;
                }
                catch (Exception ___tl__exception)
                {
                    var __traceLevel__names_0 = new[]
                    {
                        ("$exception"),
                    };
                    var __traceLevel__values_0 = new object[]
                    {
                        ___tl__exception,
                    };
                    __traceLevel__args_0 = new[]
                    {
                        new DictStrObjTuple("traceLevel", "5"),
                    };
                    if (Log.ShouldTrace("get_Count()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                    {
                        Log.TraceLeave("get_Count()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                    }

                    throw;
                }
                var __traceLevel__names_1 = new string[]
                {
                    (null),
                };
                var __traceLevel__values_1 = new object[]
                {
                    __traceLevel__returnValue_0,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("get_Count()", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("get_Count()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }
                return __traceLevel__returnValue_0;
            }
        }

        /// <summary>
        /// Reports the backing dictionary's ICollection IsReadOnly, which for a Dictionary is
        /// false, so callers may mutate this instance.
        /// </summary>
        public bool IsReadOnly
        {
            get {
                var __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };


                long __traceLevel__begin_0 = default;
                if (Log.ShouldTrace("get_IsReadOnly()", __traceLevel__args_0, null, null))
                {
                    Log.TraceEnter("get_IsReadOnly()", __traceLevel__args_0, null, null);
                    __traceLevel__begin_0 = Stopwatch.GetTimestamp();
                }

                bool __traceLevel__returnValue_0;
                try
                {
                    __traceLevel__returnValue_0 = this._dictionaryImplementation.IsReadOnly;
                }
                catch (Exception ___tl__exception)
                {
                    var __traceLevel__names_0 = new[]
                    {
                        ("$exception"),
                    };
                    var __traceLevel__values_0 = new object[]
                    {
                        ___tl__exception,
                    };
                    __traceLevel__args_0 = new[]
                    {
                        new DictStrObjTuple("traceLevel", "5"),
                    };
                    if (Log.ShouldTrace("get_IsReadOnly()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                    {
                        Log.TraceLeave("get_IsReadOnly()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                    }

                    throw;
                }
                var __traceLevel__names_1 = new string[]
                {
                    (null),
                };
                var __traceLevel__values_1 = new object[]
                {
                    __traceLevel__returnValue_0,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("get_IsReadOnly()", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("get_IsReadOnly()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }
                return __traceLevel__returnValue_0;
            }
        }

        /// <summary>
        /// Folds the key before the lookup, so ContainsKey("USERID") finds an entry stored via
        /// "UserId". A null key throws NullReferenceException from ToLowerInvariant.
        /// </summary>
        public bool ContainsKey(string key)
        {
            var __traceLevel__names_0 = new[]
            {
                ("key"),
            };
            var __traceLevel__values_0 = new object[]
            {
                key,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("ContainsKey(String)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("ContainsKey(String)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            bool __traceLevel__returnValue_0;
            try
            {
                // Reassigning the parameter means the entry trace shows the caller's original
                // spelling, while the lookup uses the folded one.
                key = key.ToLowerInvariant();
                __traceLevel__returnValue_0 = this._dictionaryImplementation.ContainsKey(key);
            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_1 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_1 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("ContainsKey(String)", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("ContainsKey(String)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }

                throw;
            }
            var __traceLevel__names_2 = new string[]
            {
                (null),
            };
            var __traceLevel__values_2 = new object[]
            {
                __traceLevel__returnValue_0,
            };
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("ContainsKey(String)", __traceLevel__args_0, __traceLevel__names_2, __traceLevel__values_2))
            {
                Log.TraceLeave("ContainsKey(String)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_2, __traceLevel__values_2);
            }
            return __traceLevel__returnValue_0;
        }

        /// <summary>
        /// Main insertion path, also used by the copying constructor. Null values are stored as
        /// they are; only the key is folded.
        /// </summary>
        public void Add(string key, Obj value)
        {
            var __traceLevel__names_0 = new[]
            {
                ("key"),
                ("value"),
            };
            var __traceLevel__values_0 = new object[]
            {
                key,
                value,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("Add(String, Object)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("Add(String, Object)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            try
            {
                // Folded inside the try, so a null key's NullReferenceException is traced like any
                // other failure.
                key = key.ToLowerInvariant();
                // Throws ArgumentException when the folded key already exists; the indexer setter
                // overwrites instead.
                this._dictionaryImplementation.Add(key, value);

            }
            catch (Exception ___tl__exception)
            {
                 __traceLevel__names_0 = new[]
                {
                    ("$exception"),
                };
                 __traceLevel__values_0 = new object[]
                {
                	___tl__exception,
                };
                 __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("Add(String, Object)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceLeave("Add(String, Object)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                }

                throw;
            }
             __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("Add(String, Object)", __traceLevel__args_0, null, null))
            {
                Log.TraceLeave("Add(String, Object)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes by folded key regardless of value, and returns false when nothing is stored
        /// under that key.
        /// </summary>
        public bool Remove(string key)
        {
            var __traceLevel__names_0 = new[]
            {
                ("key"),
            };
            var __traceLevel__values_0 = new object[]
            {
                key,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            if (Log.ShouldTrace("Remove(String)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("Remove(String)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            bool __traceLevel__returnValue_0;
            try
            {
                key = key.ToLowerInvariant();
                __traceLevel__returnValue_0 = this._dictionaryImplementation.Remove(key);
            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_1 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_1 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("Remove(String)", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("Remove(String)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }

                throw;
            }
            var __traceLevel__names_2 = new string[]
            {
                (null),
            };
            var __traceLevel__values_2 = new object[]
            {
                __traceLevel__returnValue_0,
            };
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("Remove(String)", __traceLevel__args_0, __traceLevel__names_2, __traceLevel__values_2))
            {
                Log.TraceLeave("Remove(String)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_2, __traceLevel__values_2);
            }
            return __traceLevel__returnValue_0;
        }

        /// <summary>
        /// Non-throwing lookup. It returns false and leaves value null when the folded key is
        /// absent; otherwise it returns true and the stored value, which may itself be null.
        /// </summary>
        public bool TryGetValue(string key, out Obj value)
        {
            var __traceLevel__names_0 = new[]
            {
                ("key"),
            };
            var __traceLevel__values_0 = new object[]
            {
                key,
            };
            var __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };


            long __traceLevel__begin_0 = default;
            // Only the key is reported on entry, since value carries nothing in.
            if (Log.ShouldTrace("TryGetValue(String, out Object&)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
            {
                Log.TraceEnter("TryGetValue(String, out Object&)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                __traceLevel__begin_0 = Stopwatch.GetTimestamp();
            }

            bool __traceLevel__returnValue_0;
            try
            {
                key = key.ToLowerInvariant();
				// value is assigned only by this call. If ToLowerInvariant throws first, value
				// stays unassigned, which compiles only because the catch always rethrows.
				__traceLevel__returnValue_0 = this._dictionaryImplementation.TryGetValue(key, out value);
            }
            catch (Exception ___tl__exception)
            {
                var __traceLevel__names_1 = new[]
                {
                    ("$exception"),
                };
                var __traceLevel__values_1 = new object[]
                {
                	___tl__exception,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("TryGetValue(String, out Object&)", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("TryGetValue(String, out Object&)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }

                throw;
            }
            // The leave trace reports both the boolean result under a null name and the out value
            // under "value".
            var __traceLevel__names_2 = new string[]
            {
                (null),
                ("value"),
            };
            var __traceLevel__values_2 = new object[]
            {
                __traceLevel__returnValue_0,
                value,
            };
            __traceLevel__args_0 = new[]
            {
                new DictStrObjTuple("traceLevel", "5"),
            };
            if (Log.ShouldTrace("TryGetValue(String, out Object&)", __traceLevel__args_0, __traceLevel__names_2, __traceLevel__values_2))
            {
                Log.TraceLeave("TryGetValue(String, out Object&)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_2, __traceLevel__values_2);
            }
            return __traceLevel__returnValue_0;
        }

        /// <summary>
        /// Indexer with folded keys. The getter throws KeyNotFoundException for a missing key, and
        /// that is traced and rethrown. The setter adds or overwrites and never throws on
        /// duplicates.
        /// </summary>
        public Obj this[string key]
        {
            get {
                var __traceLevel__names_0 = new[]
                {
                    ("key"),
                };
                var __traceLevel__values_0 = new object[]
                {
                    key,
                };
                var __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };


                long __traceLevel__begin_0 = default;
                if (Log.ShouldTrace("get_Item(String)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceEnter("get_Item(String)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                    __traceLevel__begin_0 = Stopwatch.GetTimestamp();
                }

                Obj __traceLevel__returnValue_0;
                try
                {
                    // Folded so that this["UserId"] reads the entry stored as "userid".
                    key = key.ToLowerInvariant();
                    __traceLevel__returnValue_0 = this._dictionaryImplementation[key];
                }
                catch (Exception ___tl__exception)
                {
                    var __traceLevel__names_1 = new[]
                    {
                        ("$exception"),
                    };
                    var __traceLevel__values_1 = new object[]
                    {
                        ___tl__exception,
                    };
                    __traceLevel__args_0 = new[]
                    {
                        new DictStrObjTuple("traceLevel", "5"),
                    };
                    if (Log.ShouldTrace("get_Item(String)", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                    {
                        Log.TraceLeave("get_Item(String)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                    }

                    throw;
                }
                var __traceLevel__names_2 = new string[]
                {
                    (null),
                };
                var __traceLevel__values_2 = new object[]
                {
                    __traceLevel__returnValue_0,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("get_Item(String)", __traceLevel__args_0, __traceLevel__names_2, __traceLevel__values_2))
                {
                    Log.TraceLeave("get_Item(String)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_2, __traceLevel__values_2);
                }
                return __traceLevel__returnValue_0;
            }
            set {
                // The setter reports both the key, still unfolded, and the incoming value.
                var __traceLevel__names_0 = new[]
                {
                    ("key"),
                    ("value"),
                };
                var __traceLevel__values_0 = new object[]
                {
                    key,
                    value,
                };
                var __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };


                long __traceLevel__begin_0 = default;
                if (Log.ShouldTrace("set_Item(String, Object)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                {
                    Log.TraceEnter("set_Item(String, Object)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0);
                    __traceLevel__begin_0 = Stopwatch.GetTimestamp();
                }

                try
                {
                    // Folding here makes this["A"] = 1 and this["a"] = 2 target the same entry,
                    // with the second write replacing the first.
                    key = key.ToLowerInvariant();
                    this._dictionaryImplementation[key] = value;

                }
                catch (Exception ___tl__exception)
                {
                     __traceLevel__names_0 = new[]
                    {
                        ("$exception"),
                    };
                     __traceLevel__values_0 = new object[]
                    {
                    	___tl__exception,
                    };
                     __traceLevel__args_0 = new[]
                    {
                        new DictStrObjTuple("traceLevel", "5"),
                    };
                    if (Log.ShouldTrace("set_Item(String, Object)", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                    {
                        Log.TraceLeave("set_Item(String, Object)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                    }

                    throw;
                }
                 __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("set_Item(String, Object)", __traceLevel__args_0, null, null))
                {
                    Log.TraceLeave("set_Item(String, Object)", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Returns the backing dictionary's key collection, which holds folded keys. For a
        /// Dictionary this is a live view, so keys added later appear in it. The trace covers only
        /// fetching the collection.
        /// </summary>
        public ICollection<string> Keys
        {
            get {
                var __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };


                long __traceLevel__begin_0 = default;
                if (Log.ShouldTrace("get_Keys()", __traceLevel__args_0, null, null))
                {
                    Log.TraceEnter("get_Keys()", __traceLevel__args_0, null, null);
                    __traceLevel__begin_0 = Stopwatch.GetTimestamp();
                }

                ICollection<string> __traceLevel__returnValue_0;
                try
                {
                    __traceLevel__returnValue_0 = this._dictionaryImplementation.Keys;
                }
                catch (Exception ___tl__exception)
                {
                    var __traceLevel__names_0 = new[]
                    {
                        ("$exception"),
                    };
                    var __traceLevel__values_0 = new object[]
                    {
                        ___tl__exception,
                    };
                    __traceLevel__args_0 = new[]
                    {
                        new DictStrObjTuple("traceLevel", "5"),
                    };
                    if (Log.ShouldTrace("get_Keys()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                    {
                        Log.TraceLeave("get_Keys()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                    }

                    throw;
                }
                var __traceLevel__names_1 = new string[]
                {
                    (null),
                };
                var __traceLevel__values_1 = new object[]
                {
                    __traceLevel__returnValue_0,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("get_Keys()", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("get_Keys()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }
                return __traceLevel__returnValue_0;
            }
        }

        /// <summary>
        /// Live view of the stored values from the backing dictionary. Values are never folded or
        /// altered, so callers get back exactly what they stored.
        /// </summary>
        public ICollection<Obj> Values
        {
            get {
                var __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };


                long __traceLevel__begin_0 = default;
                if (Log.ShouldTrace("get_Values()", __traceLevel__args_0, null, null))
                {
                    Log.TraceEnter("get_Values()", __traceLevel__args_0, null, null);
                    __traceLevel__begin_0 = Stopwatch.GetTimestamp();
                }

                ICollection<Obj> __traceLevel__returnValue_0;
                try
                {
                    __traceLevel__returnValue_0 = this._dictionaryImplementation.Values;
                }
                catch (Exception ___tl__exception)
                {
                    var __traceLevel__names_0 = new[]
                    {
                        ("$exception"),
                    };
                    var __traceLevel__values_0 = new object[]
                    {
                        ___tl__exception,
                    };
                    __traceLevel__args_0 = new[]
                    {
                        new DictStrObjTuple("traceLevel", "5"),
                    };
                    if (Log.ShouldTrace("get_Values()", __traceLevel__args_0, __traceLevel__names_0, __traceLevel__values_0))
                    {
                        Log.TraceLeave("get_Values()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_0, __traceLevel__values_0);
                    }

                    throw;
                }
                var __traceLevel__names_1 = new string[]
                {
                    (null),
                };
                var __traceLevel__values_1 = new object[]
                {
                    __traceLevel__returnValue_0,
                };
                __traceLevel__args_0 = new[]
                {
                    new DictStrObjTuple("traceLevel", "5"),
                };
                if (Log.ShouldTrace("get_Values()", __traceLevel__args_0, __traceLevel__names_1, __traceLevel__values_1))
                {
                    Log.TraceLeave("get_Values()", __traceLevel__args_0, __traceLevel__begin_0, Stopwatch.GetTimestamp(), __traceLevel__names_1, __traceLevel__values_1);
                }
                return __traceLevel__returnValue_0;
            }
        }
    }
}
