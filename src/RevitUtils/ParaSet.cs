/*
 * Holds a family type's parameters as entries of name, group and string value in one list, which
 * sorts by group and then by name.
 */
using System;
using System.Collections.Generic;

namespace RevitUtils
{
    /// <summary>
    /// 参数集
    /// </summary>
    public class ParaSet
    {
        public List<ParaSet.KeyValuePair> List
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
            }
        }
        
        /// <summary>
        /// 自定义键值对
        /// </summary>
        public class KeyValuePair : IComparable
        {
            #region 属性
            public string Key { get; set; }

            public string Value { get; set; }

            public string Group { get; set; }
            #endregion

            /// <summary>
            /// 基于参数组别和参数名的排序
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public int CompareTo(Object obj)
            {
                KeyValuePair kvp = obj as KeyValuePair;
                // Group decides first: group "A" with key "Z" sorts before group "B" with key "A",
                // and only equal groups fall back to comparing Key.
                int result = Group.CompareTo(kvp.Group);
                if (result != 0)
                {
                    return result;
                }
                return Key.CompareTo(kvp.Key);
            }
        }

        /// <summary>
        /// Starts empty, so entries can be added without setting List first.
        /// </summary>
        private List<KeyValuePair> list = new List<KeyValuePair>();
    }
}
