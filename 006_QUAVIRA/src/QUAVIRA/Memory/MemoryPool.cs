using System;
using System.Collections.Generic;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Memory
{
    /// <summary>
    ///   Basic implementation of a <see cref="IMemoryManager" />.
    /// </summary>
    public class MemoryPool : IMemoryManager
    {
        #region IMemoryManager Members

        /// <summary>
        ///   Gets the specified object.
        ///   <para>He specified type has to provide a public default constructor.</para>
        /// </summary>
        /// <typeparam name="T">Type that needs a public default constructor.</typeparam>
        /// <returns>
        ///   An object of the specified type ready for use.
        /// </returns>
        public T Get<T>() where T : new()
        {
            // Pooled objects are kept per exact static type T, so an object returned as a base
            // type is never handed out for a derived type.
            T result = default;
            if (_objects.TryGetValue(typeof(T), out List<object> stack))
            {
                int lastIndex = stack.Count - 1;
                if (lastIndex >= 0)
                {
                    // The pool does not reset objects, so a caller receives whatever state the
                    // object had when it was returned.
                    result = (T)stack[lastIndex];
                    stack.RemoveAt(lastIndex);
                }
                else result = new T();
            }
            else result = new T();
            return result;
        }

        /// <summary>
        ///   Returns the specified object.
        /// </summary>
        /// <param name="o">Object to be returned.</param>
        public void Return<T>(T o)
        {
            if (!_objects.TryGetValue(typeof(T), out List<object> stack))
            {
                stack = new List<object>();
                _objects.Add(typeof(T), stack);
            }
            // Nothing stops the same object from being returned twice; it would then be handed out
            // to two callers.
            stack.Add(o);
        }

        #endregion

        #region IListManager Members

        /// <summary>
        ///  Gets an empty list.
        /// </summary>
        /// <returns>
        ///   An object of the specified type ready for use.
        /// </returns>
        public IList<T> GetList<T>()
        {
            IList<T> result = null;
            if (_lists.TryGetValue(typeof(T), out List<object> stack))
            {
                int lastIndex = stack.Count - 1;
                if (lastIndex >= 0)
                {
                    // A returned list is handed out again as is, without being cleared, so it is
                    // empty only if the caller emptied it before returning it.
                    result = (IList<T>)stack[lastIndex];
                    stack.RemoveAt(lastIndex);
                }
                else
                    result = new QuickList<T>();
            }
            else
                result = new QuickList<T>();
            return result;
        }

        /// <summary>
        /// Gets an empty list with the minimum specified capacity.
        /// </summary>
        /// <param name="minCapacity">The minimum desired capacity.</param>
        /// <returns>
        ///   An object of the specified type ready for use.
        /// </returns>
        public IList<T> GetList<T>(int minCapacity)
        {
            IList<T> result = null;
            if (_lists.TryGetValue(typeof(T), out List<object> stack))
            {
                // The loop body always breaks on its first pass, so it runs exactly once.
                while (true)
                {
                    int lastIndex = stack.Count - 1;
                    if (lastIndex >= 0)
                    {
                        result = (IList<T>)stack[lastIndex];
                        stack.RemoveAt(lastIndex);
                        ((QuickList<T>)result).EnsureCapacity(minCapacity);
                        break;
                    }
                    else
                    {
                        // A type key with an empty stack can stay in the dictionary after
                        // everything has been handed out, so this branch still creates new lists.
                        result = new QuickList<T>(minCapacity);
                        break;
                    }
                }
            }
            else result = new QuickList<T>(minCapacity);
            return result;
        }

        /// <summary>
        ///   Returns the specified list.
        /// </summary>
        /// <param name="o">List to be returned.</param>
        public void ReturnList<T>(IList<T> o)
        {
            if (!_lists.TryGetValue(typeof(T), out List<object> stack))
            {
                stack = new List<object>();
                _lists.Add(typeof(T), stack);
            }
            // Lists are pooled by element type only, so lists of any capacity share one stack and
            // the capacity overload grows the one it takes.
            stack.Add(o);
        }

        #endregion

        #region Private Fields

        private readonly Dictionary<Type, List<object>> _objects = new Dictionary<Type, List<object>>();
        private readonly Dictionary<Type, List<object>> _lists = new Dictionary<Type, List<object>>();

        #endregion
    }
}
