/*
 * Works on List<T> by a public property named at run time, to select, total, average, deduplicate
 * and sort items. Each helper looks the property up again for every item, so a name that does not
 * resolve ends in a NullReferenceException. Distinct builds on FindIndex, and Average builds on
 * Sum. The search helpers resolve the property on each item's run-time type, while Distinct and
 * Sum use typeof(T).
 */
using System;
using System.Collections.Generic;

namespace MyLib
{
    public class ListUtil
    {
        public enum SortingDirection
        {
            /// <summary>
            /// The comparer result is multiplied by this value, so Descending reverses the order.
            /// </summary>
            Ascending = 1,
            Descending = -1,
        }
        #region ==== 获取第一个数据和最后一个数据 ====

        public static T First<T>(List<T> list)
        {
            if (list.Count > 0)
            {
                return list[0];
            }
            // An empty list gives default(T), which is null for reference types and 0 for numbers.
            // A null list throws.
            return default(T);
        }

        public static T Last<T>(List<T> list)
        {
            if (list.Count > 0)
            {
                return list[list.Count - 1];
            }
            return default(T);
        }
        #endregion

        #region ==== 给列表去重 ====

        public static void Distinct<T>(List<T> list, string propertyName) where T : class, new()
        {
            // Walking backwards lets RemoveAt leave the items still to be visited in place. Values
            // A, B, A, C, B lose index 4 (B first at 1) and index 2 (A first at 0), leaving A, B,
            // C.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                object propertyValue = typeof(T).GetProperty(propertyName).GetValue(list[i], null);
                int firstIndex = FindIndex<T>(list, propertyName, propertyValue);
                // FindIndex compares with object.Equals, so boxed numbers match by value and a
                // null value matches an earlier null.
                if (!firstIndex.Equals(i))
                {
                    list.RemoveAt(i);
                }
            }
        }
        #endregion

        #region ==== 合计 ====
        public static decimal Sum<T>(List<T> list, string propertyName) where T : class, new()
        {
            decimal ret = new decimal(0);
            foreach (T item in list)
            {
                object obj = typeof(T).GetProperty(propertyName).GetValue(item, null);
                // Null values are skipped here but still count in Average's divisor. Values 10,
                // null and 20 give a Sum of 30 and an Average of 10.
                if (obj != null)
                {
                    ret = ret + ConvertUtil.ToDecimal(obj);
                }
            }
            return ret;
        }
        #endregion

        #region ==== 平均值 ====
        public static decimal Average<T>(List<T> list, string propertyName) where T : class, new()
        {
            decimal total = Sum<T>(list, propertyName);
            // An empty list returns the 0 from Sum without dividing.
            if (list.Count > 0)
            {
                total = total / list.Count;
            }
            return total;
        }
        #endregion

        #region ==== 查找指定属性和值的数据 ====

        /// <param name="propertyName">属性名称</param>
        /// <param name="propertyValue">属性值</param>
        public static T Find<T>(List<T> list, string propertyName, object propertyValue) where T : class, new()
        {
            return list.Find(item =>
            {
                // The property is resolved on the item's run-time type, so it may exist only on a
                // derived class. A null item throws.
                object itemPropertyValue = item.GetType().GetProperty(propertyName).GetValue(item, null);
                return object.Equals(propertyValue, itemPropertyValue);
            });
        }
        #endregion

        #region ==== 查找指定属性和值的数据集 ====

        /// <param name="propertyName">属性名称</param>
        /// <param name="propertyValue">属性值</param>
        public static List<T> FindAll<T>(List<T> list, string propertyName, object propertyValue) where T : class, new()
        {
            return list.FindAll(item =>
            {
                object itemPropertyValue = item.GetType().GetProperty(propertyName).GetValue(item, null);
                return object.Equals(propertyValue, itemPropertyValue);
            });
        }
        #endregion

        #region ==== 第一次出现指定属性和值的数据 ====

        /// <summary>
        /// Returns -1 when no item matches. It uses the same equality as Find.
        /// </summary>
        public static int FindIndex<T>(List<T> list, string propertyName, object propertyValue) where T : class, new()
        {
            return list.FindIndex(item =>
            {
                object itemPropertyValue = item.GetType().GetProperty(propertyName).GetValue(item, null);
                return object.Equals(propertyValue, itemPropertyValue);
            });
        }
        #endregion

        #region ==== 列表排序 ====

        public static void Sort<TObject, TProperty>(List<TObject> list, string propertyName)
            where TObject : class,new()
        {
            Sort<TObject, TProperty>(list, propertyName, SortingDirection.Ascending);
        }

        public static void Sort<TObject, TProperty>(List<TObject> list, string propertyName, SortingDirection sortingDirection)
            where TObject : class,new()
        {
            list.Sort((itemA, itemB) =>
            {
                // Each value is unboxed to TProperty. A mismatch, such as an int property sorted
                // as long, or a null value with a value-type TProperty, throws during the sort.
                TProperty propertyValueA = (TProperty)itemA.GetType().GetProperty(propertyName).GetValue(itemA, null);
                TProperty propertyValueB = (TProperty)itemB.GetType().GetProperty(propertyName).GetValue(itemB, null);
                // List.Sort is not stable, so items whose values compare equal may change their
                // relative order.
                return (int)sortingDirection * Comparer<TProperty>.Default.Compare(propertyValueA, propertyValueB);
            }
            );
        }

        #endregion
    }
}
