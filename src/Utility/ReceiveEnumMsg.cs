/*
 * Resolves an enum value picked in the inspector into MsgEnum when the component wakes. The value
 * is stored as an enum type name plus an index.
 */
using UnityEngine;
using System;
using System.Linq;
using CommonScripts.Common;

namespace CommonScripts.Utility
{
    public class ReceiveEnumMsg : MonoBehaviour
    {
        [SerializeField]
        private string _enumTypeString;

        public string EnumTypeString
        {
            get { return _enumTypeString; }
            set { _enumTypeString = value; }
        }

        [SerializeField]
        private int _enumTypeIndex;

        public int EnumTypeIndex
        {
            get { return _enumTypeIndex; }
            set { _enumTypeIndex = value; }
        }

        public DelegateRegAttribute.InitType InitType;

        public Enum MsgEnum;

        // Use this for initialization
        void Awake()
        {
            InitEnumValue();
            RegMethods();
        }

        void RegMethods()
        {
        }
        /// <summary>
        /// 临时使用
        /// </summary>
        public void InitEnumValue()
        {
            // InitEnumValue is public so the value can be resolved again after EnumTypeString or
            // EnumTypeIndex change at run time.
            Cache();
        }

        private void Cache()
        {
            // A null or empty type name leaves MsgEnum as it was.
            if (_enumTypeString == null || _enumTypeString == string.Empty) return;
            // Only the first type whose ToString equals the stored name is used, because the loop
            // breaks after it. With no match, MsgEnum is left untouched.
            var types = EnumMsg.GetMsgEnumTypes().Where(type => _enumTypeString.Equals(type.ToString()));
            foreach (var item in types)
            {
                MsgEnum = EnumMsg.GetEnumValue(item, _enumTypeIndex);
                break;
            }
        }
    }
}
