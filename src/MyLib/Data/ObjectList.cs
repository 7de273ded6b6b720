/*
 * Presents a List<T> as an IMappingList, wrapping an element in an ObjectEntity<T> when it is
 * asked for, so SaveList can treat objects like table rows.
 */
using System.Collections.Generic;

namespace MyLib.Data
{
    public class ObjectList<T> : IMappingList
    {
        private List<T> _innerList;

        #region 构造函数
        public ObjectList(List<T> innerList)
        {
            _innerList = innerList;
        }


        #endregion

        #region 属性
        public List<T> InnerList
        {
            get
            {
                return _innerList;
            }
            set
            {
                _innerList = value;
            }
        }

        #endregion

        #region IMappingList 成员

        public int Count
        {
            get { return _innerList.Count; }
        }

        /// <summary>
        /// Builds a new wrapper on each call. The index must be valid for the list.
        /// </summary>
        public IMappingEntity GetEntity(int i)
        {
            ObjectEntity<T> objectEntity = new ObjectEntity<T>(_innerList[i]);
            return objectEntity;
        }

        #endregion
    }
}
