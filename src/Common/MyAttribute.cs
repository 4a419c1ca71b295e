/*
 * Base attribute holding an optional mark string built from an enum value.
 */
using System;

namespace CommonScripts.Common
{
    /// <summary>
    /// 所有自定义Attribute的基类，包含了关联enum类型的属性
    /// </summary>
    public abstract class MyAttribute : Attribute
    {
        public string _enumString { get; set; }
        public System.Enum MultiTargetMark
        {
            set
            {
                // For a value Bar of enum N.Foo this gives "N.FooBar"; null leaves the previous
                // string in place.
                if (value != null)
                    _enumString = value.GetType().ToString() + System.Enum.GetName(value.GetType(), value);
            }
        }

        public string multiTargetMark
        {
            get
            {
                return _enumString;
            }
        }
    }
}
