/*
 * Resolves an enum picked in the inspector, stored as a type name plus an index, into MsgEnum on
 * Awake. SendMsg then posts that value through NotifyCenter.
 */
using UnityEngine;
using System;
using System.Linq;
using CommonScripts.Common;

namespace CommonScripts.Utility
{
    public class SendEnumMsg : MonoBehaviour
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

        public Enum MsgEnum;

        void Awake()
        {
           
            Cache();
        }
        public void SendMsg()
        {
            // Posts MsgEnum with a null argument. MsgEnum keeps its prior value, null unless
            // assigned, when the name was empty or Cache found no matching type.
            NotifyCenter.SendNotifyEvent(MsgEnum, null);
        }
        public void InitEnumValue()
        {
            // Call this after changing EnumTypeString or EnumTypeIndex, because Awake resolved the
            // old pair.
            Cache();
        }
        private void Cache()
        {
            if (_enumTypeString == null || _enumTypeString == string.Empty) return;
            var types = EnumMsg.GetMsgEnumTypes().Where(type => _enumTypeString.Equals(type.ToString()));
            foreach (var item in types)
            {
                MsgEnum = EnumMsg.GetEnumValue(item, _enumTypeIndex);
                break;
            }
        }
    }
}
