namespace RenveFen.Upgrades.Infrastructure.Scripts
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Linq;

   using RenveFen.Tracer.Serilog.Adapters;

   /// <summary>
   /// A collection of scripts in the Renvefen change script format,
   /// grouped by script type.
   /// </summary>
   public class OrderedScriptCollection : IReadOnlyDictionary<ScriptType, IEnumerable<SqlScript>>
   {
      private static readonly LoggerAdapter OrderedScriptCollectionTracer = LogManagerAdapter.GetLogger(typeof(OrderedScriptCollection));

      private readonly IReadOnlyDictionary<ScriptType, Dictionary<string, SqlScript>> _readOnlyDictionaryImplementation;

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="OrderedScriptCollection" /> class.
      /// </summary>
      /// <param name="scripts">The scripts, grouped by script type.</param>
      public OrderedScriptCollection(IDictionary<ScriptType, IEnumerable<SqlScript>> scripts)
      {
         // Each type's scripts are keyed by name, so two scripts of the same type with the same
         // name make ToDictionary throw ArgumentException and the collection is never built. The
         // source dictionary is copied, so later changes to it are not seen here.
         _readOnlyDictionaryImplementation = new ReadOnlyDictionary<ScriptType, Dictionary<string, SqlScript>>(
            scripts.ToDictionary(x => x.Key, x => x.Value.ToDictionary(y => y.Name, y => y)));
      }

      #endregion

      #region Implementation of IEnumerable

      /// <summary>
      /// Returns an enumerator that iterates through the collection.
      /// </summary>
      ///
      /// <returns>
      /// An enumerator that can be used to iterate through the collection.
      /// </returns>
      public IEnumerator<KeyValuePair<ScriptType, IEnumerable<SqlScript>>> GetEnumerator()
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod() : null)
         {
            // Builds a new dictionary on every call, so the enumerator walks a snapshot whose
            // values expose the scripts of each type without their name keys.
            return _readOnlyDictionaryImplementation.ToDictionary(x => x.Key, x => x.Value.Values.AsEnumerable()).GetEnumerator();
         }
      }

      /// <summary>
      /// Unlike the generic enumerator, this yields the inner name-keyed dictionaries as values, so
      /// callers using the non-generic interface see a different value type.
      /// </summary>
      IEnumerator IEnumerable.GetEnumerator()
      {
         return _readOnlyDictionaryImplementation.GetEnumerator();
      }

      #endregion

      #region Supporting Methods

      public SqlScript? GetScriptByNumber(int number)
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(number) : null)
         {
            // Types are searched in key order and the first type holding a script with this number
            // wins; null when no type has one.
            return this.Keys.Select(scriptType => this.GetScriptByNumber(scriptType, number)).FirstOrDefault(scriptByName => scriptByName != null);
         }
      }

      public SqlScript? GetScriptByNumber(ScriptType type, int number)
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(type, number) : null)
         {
            if (!this.TryGetValue(type, out Dictionary<string, SqlScript> value))
            {
               return null;
            }

            // The default KeyValuePair has a null Value, so a number that is not found returns
            // null. If several scripts in the type share a number, the first one met in dictionary
            // order is returned.
            var x = value.FirstOrDefault(x => x.Value.ScriptNumber == number);
            return x.Value;
         }
      }

      public SqlScript? GetScriptByName(string name)
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(name) : null)
         {
            // Names are unique only within a type, so when the same name exists under several
            // types the first type in key order wins.
            return this.Keys.Select(scriptType => this.GetScriptByName(scriptType, name)).FirstOrDefault(scriptByName => scriptByName != null);
         }
      }

      public SqlScript? GetScriptByName(ScriptType type, string name)
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(type, name) : null)
         {
            if (!this.TryGetValue(type, out Dictionary<string, SqlScript> dict))
            {
               return null;
            }

            // A null name makes Dictionary.TryGetValue throw ArgumentNullException rather than
            // return null.
            if (!dict.TryGetValue(name, out var value))
            {
               return null;
            }

            return value;
         }
      }

      #endregion

      #region IReadOnlyDictionary methods

      /// <summary>
      ///    Gets the number of elements in the collection.
      /// </summary>
      /// <value>The count.</value>
      /// <returns>
      ///    The number of elements in the collection.
      /// </returns>
      public int Count
      {
         get
         {
            using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod() : null)
            {
               return _readOnlyDictionaryImplementation.Count;
            }
         }
      }

      /// <summary>
      ///    Determines whether the collection contains an element with the specified key.
      /// </summary>
      /// <param name="key">The key to locate in the collection.</param>
      /// <returns>
      ///    true if the collection contains an element with the key; otherwise, false.
      /// </returns>
      public bool ContainsKey(ScriptType key)
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(key) : null)
         {
            return _readOnlyDictionaryImplementation.ContainsKey(key);
         }
      }

      /// <summary>
      ///    Tries to get the value associated with the specified key.
      /// </summary>
      /// <param name="key">The key to locate.</param>
      /// <param name="value">The value, if the key is found; otherwise, the default value for the type of the value parameter.</param>
      /// <returns>
      ///    true if the key is found; otherwise, false.
      /// </returns>
      private bool TryGetValue(ScriptType key, out Dictionary<string, SqlScript> value)
      {
         // Private overload returning the inner name-keyed dictionary, used by the lookups above;
         // the public overload below exposes only the scripts.
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(key) : null)
         {
            var result = _readOnlyDictionaryImplementation.TryGetValue(key, out value);
            OrderedScriptCollectionTracer?.TraceReturn(result, value);
            return result;
         }
      }

      /// <summary>
      ///    Tries to get the value associated with the specified key.
      /// </summary>
      /// <param name="key">The key to locate.</param>
      /// <param name="value">The value, if the key is found; otherwise, the default value for the type of the value parameter.</param>
      /// <returns>
      ///    true if the key is found; otherwise, false.
      /// </returns>
      public bool TryGetValue(ScriptType key, out IEnumerable<SqlScript>? value)
      {
         using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(key) : null)
         {
            // The out value stays null when the type is absent, which the nullable signature
            // allows.
            value = null;
            var result = _readOnlyDictionaryImplementation.TryGetValue(key, out var dictionaryResult);
            if (result)
            {
               value = dictionaryResult.Values.AsEnumerable();
            }

            return result;
         }
      }

      /// <summary>
      ///    Gets the <see cref="IEnumerable{SqlScript}" /> at the specified key.
      /// </summary>
      /// <value>The <see cref="IEnumerable{SqlScript}" />.</value>
      /// <param name="key">The key.</param>
      /// <returns>The <see cref="IEnumerable{SqlScript}" />.</returns>
      /// <exception cref="ArgumentNullException">The specified key is null.</exception>
      /// <exception cref="KeyNotFoundException">The specified key does not exist.</exception>
      public IEnumerable<SqlScript> this[ScriptType key]
      {
         get
         {
            using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod(key) : null)
            {
               // Throws KeyNotFoundException when the type has no scripts registered.
               return _readOnlyDictionaryImplementation[key].Values.AsEnumerable();
            }
         }
      }

      /// <summary>
      ///    Gets an enumerable collection that contains the keys in the dictionary.
      /// </summary>
      /// <value>A collection containing the keys in the dictionary.</value>
      public IEnumerable<ScriptType> Keys
      {
         get
         {
            using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod() : null)
            {
               return _readOnlyDictionaryImplementation.Keys;
            }
         }
      }

      /// <summary>
      ///    Gets an enumerable collection that contains the values in the dictionary.
      /// </summary>
      /// <value>A collection containing the values in the dictionary.</value>
      public IEnumerable<IEnumerable<SqlScript>> Values
      {
         get
         {
            using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod() : null)
            {
               return _readOnlyDictionaryImplementation.Values.Select(x => x.Values.AsEnumerable());
            }
         }
      }

      #endregion

      #region Private methods

      /// <summary>
      /// A missing Change type gives 0. A Change type with no scripts makes Max throw
      /// InvalidOperationException, because the sequence of numbers is empty.
      /// </summary>
      private int HighestChangeScriptNumber
      {
         get
         {
            using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod() : null)
            {
               if (!this._readOnlyDictionaryImplementation.ContainsKey(ScriptType.Change))
               {
                  return 0;
               }

               return this._readOnlyDictionaryImplementation[ScriptType.Change].Values.Max(x => x.ScriptNumber);
            }
         }
      }

      private bool CreateScriptsAvailable
      {
         get
         {
            using (OrderedScriptCollectionTracer != null ? OrderedScriptCollectionTracer.TraceMethod() : null)
            {
               // True only when the Create type holds exactly six scripts; five or seven both give
               // false.
               return this._readOnlyDictionaryImplementation.ContainsKey(ScriptType.Create) && this._readOnlyDictionaryImplementation[ScriptType.Create].Count() == 6;
            }
         }
      }

      #endregion
   }
}
