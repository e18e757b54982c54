/*
 * Defines the exception thrown for error codes returned by the STB, with properties that sort a
 * code into no-response or token failures. Small enumerable extensions run an action on each item
 * and collect either the first match or all matches.
 */
using System;
using System.Collections.Generic;

namespace Obrinix.Common
{
    /// <summary>
    /// STB側から返ってくるエラーでthrowされる例外。
    /// caller側で catch(StbScheduleException exp) にして、exp.ErrorCode でキャッチする。
    /// </summary>
    public class StbScheduleException : System.Exception
    {
        private int _errorCode = 0;
        /// <summary>
        /// Only the code is stored. No message is passed to the base, so Message carries the
        /// default exception text.
        /// </summary>
        public StbScheduleException(int errorCode) 
        {
            _errorCode = errorCode;
        }

        public int ErrorCode { get { return _errorCode; } }

        public bool IsNoResponseError
        {
            get
            {
                bool ret = false;
                // Only ServerError and ConnectError count; every other code, including unknown
                // ones, gives false.
                switch (_errorCode)
                {
                    case (int)StbScheduleErrorNo.ServerError:
                    case (int)StbScheduleErrorNo.ConnectError:
                        { ret = true; break; }
                
                    default:
                        { ret = false; break; }
                }
                return ret;
            }
        }

        public bool IsTokenError
        {
            get
            {
                bool ret = false;
                // Five codes give true: the missing-token code and the Add, List, Del and Link
                // token variants.
                switch (_errorCode)
                {
                    case (int)StbScheduleErrorNo.NoTokenError:
                    case (int)StbScheduleErrorNo.Add_TokenError:
                    case (int)StbScheduleErrorNo.List_TokenError:
                    case (int)StbScheduleErrorNo.Del_TokenError:
                    case (int)StbScheduleErrorNo.Link_TokenError:
                        { ret = true; break; }

                    default:
                        { ret = false; break; }
                }
                return ret;
            }
        }
    }

    //拡張関数
    public static class EnumerableExtension
    {
        public static void ExecuteForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            // Runs action on each item in enumeration order. A null enumerable throws
            // NullReferenceException at the foreach.
            foreach (T item in enumerable)
            {
                action(item);
            }
        }

        public static List<T> FindMatchedAll<T>(this IEnumerable<T> enumerable, Predicate<T> match)
        {
            // Always returns a new list, empty when nothing matches, with matches kept in
            // enumeration order.
            List<T> list = new List<T>();
            foreach (T item in enumerable)
            {
                if (match(item))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public static T FindMatched<T>(this IEnumerable<T> enumerable, Predicate<T> match)
        {
            foreach (T item in enumerable)
            {
                if (match(item))
                {
                    return item;
                }
            }
            // No match gives default(T), which is also what a matching null or zero item returns,
            // so the two cases cannot be told apart.
            return default(T);
        }
    }
}
