/*
 * Finds and caches the types in the executing assembly marked with MsgEnumAttribute, and maps a
 * position to an enum value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CommonScripts.Common;

namespace CommonScripts.Utility{

	public static class EnumMsg {

		static List<Type> _msgEnumTypes = new List<Type> ();

		public static List<Type> GetMsgEnumTypes () {
			// A non-empty list acts as the cache flag, so when no types are marked, every call
			// rescans the assembly.
			if (_msgEnumTypes.Count > 0) {
				return _msgEnumTypes;
			}

			Type[] _types = Assembly.GetExecutingAssembly ().GetTypes();
			foreach (Type _type in _types) {
				MsgEnumAttribute[] _atts = _type.GetCustomAttributes (typeof(MsgEnumAttribute), false) as MsgEnumAttribute[];
				if (_atts != null && _atts.Length > 0) {
					_msgEnumTypes.Add (_type);
				}
			}
			return _msgEnumTypes;
		}

		public static Enum GetEnumValue(Type type, int index) {
			// index is a position in Enum.GetValues order, which is sorted by underlying value.
			// For enum {A=5, B=10}, index 1 gives B, and an index out of range gives null.
			if (index >= 0 && index < Enum.GetValues (type).Length) {
				return Enum.GetValues (type).GetValue (index) as Enum;
			}
			return null;
		}
	}
}
