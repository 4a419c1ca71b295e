/*
 * Marks a method for delegate registration, recording when to set it up and a key for the enum
 * value it answers to. The constructor and GetRegEnumString build the key the same way, so both
 * match for the same enum value; regEnum must be an enum value.
 */
using System;

namespace CommonScripts.Common
{
    [AttributeUsage(AttributeTargets.Method)]
    public class DelegateRegAttribute : MyAttribute
    {
        public enum InitType
        {
            AWAKE,
            ON_ENABLE,
            STATIC
        }

        public enum ReturnType
        {
            VOID,
            RETURN
        }

        public DelegateRegAttribute(InitType init, object regEnum)
        {
            Init = init;
            MethodReturn = ReturnType.VOID;
            isUnload = true;
            Type t = regEnum.GetType();
            // Full type name followed by the value name, e.g. an enum MyNs.Msg with value Start
            // gives "MyNs.MsgStart".
            RegEnum = t + Enum.GetName(t, regEnum);

        }

        public static string GetRegEnumString(object regEnum)
        {
            Type t = regEnum.GetType();
            return t + Enum.GetName(t, regEnum);
        }

        public InitType Init { get; set; }
        public ReturnType MethodReturn { get; set; }

        public bool isUnload { get; set; }
        public string RegEnum { get; set; }
    }
}
