/*
 * Converts between strings and numbers, booleans, Unity vectors and rects, byte arrays and dotted
 * IPv4 addresses. The array overloads read one field of a split line by index. When the index is
 * past the end, they fall back to 0, an empty string or a given default. A field that is present
 * but does not parse still yields 0, not the default. The vector and rect writers use the
 * invariant culture with comma separators. The matching readers split on commas and parse through
 * ToFloat(string), so the two round-trip.
 */
using System.Globalization;
using System.Text;
using System.Linq;

namespace CommonScripts.Common
{
    class StringTool
    {
        public static float ToFloat(string[] arr, uint index)
        {
            // The uint index and the int length both widen to long for this comparison, so any
            // index past the end, however large, lands here.
            if (arr.Length <= index)
            {
                return 0.0f;
            }
            return ToFloat(arr[index]);
        }

        public static float ToFloat(string[] arr, uint index, float default_value)
        {
            // default_value covers only a missing field; text such as "abc" at a valid index still
            // returns 0 from ToFloat(string).
            if (arr.Length <= index)
            {
                return default_value;
            }
            return ToFloat(arr[index]);
        }

        public static int ToInt(string[] arr, uint index)
        {
            if (arr.Length <= index)
            {
                return 0;
            }
            return ToInt(arr[index]);
        }

        public static int ToInt(string[] arr, uint index, int default_value)
        {
            if (arr.Length <= index)
            {
                return default_value;
            }
            return ToInt(arr[index]);
        }

        public static bool IsNumber(string[] arr, uint index)
        {
            double num;
            // Parses with the current culture and default number styles, unlike ToFloat(string),
            // which uses the invariant culture.
            if (arr.Length > index && double.TryParse(arr[index], out num))
            {
                return true;
            }
            return false;
        }

        public static bool IsNumeric(string str)
        {
            // Only ASCII digits 0-9 pass, so signs, decimal points and spaces fail; All returns
            // true for an empty sequence, so "" counts as numeric.
            return str.ToCharArray().All(t => (t >= '0' && t <= '9'));
        }

        public static bool IsLikePhoneNumber(string str)
        {
            // Checks shape only: exactly 11 ASCII digits, e.g. "12345678901" passes, while
            // "+1234567890" fails on '+'.
            return (str.Length == 11) && IsNumeric(str);
        }

        public static uint ToUInt(string[] arr, uint index)
        {
            if (arr.Length <= index)
            {
                return 0;
            }
            return ToUInt(arr[index]);
        }

        public static uint ToUInt(string[] arr, uint index, uint default_value)
        {
            if (arr.Length <= index)
            {
                return default_value;
            }
            return ToUInt(arr[index]);
        }

        public static bool ToBool(string[] arr, uint index)
        {
            if (arr.Length <= index)
            {
                return false;
            }
            // Any nonzero integer is true, e.g. "2" gives true, while "true" or "1.0" fail int
            // parsing and give false.
            return (ToInt(arr[index]) != 0);
        }

        public static bool ToBool(string[] arr, uint index, bool default_value)
        {
            if (arr.Length <= index)
            {
                return default_value;
            }
            return (ToInt(arr[index]) != 0);
        }

        public static string ToString(string[] arr, uint index)
        {
            if (arr.Length <= index)
            {
                return string.Empty;
            }
            return arr[index];
        }

        public static string ToString(UnityEngine.Vector2 pos)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", pos.x, pos.y);
        }

        public static UnityEngine.Vector2 ToVector2(string text)
        {
            // Split always yields at least one element, so args[0] exists; a missing y goes
            // through the index overload and becomes 0, e.g. "1.5" gives (1.5, 0).
            string[] args = text.Split(',');
            UnityEngine.Vector2 pos = new UnityEngine.Vector2(
                ToFloat(args[0]),
                ToFloat(args, 1));

            return pos;
        }

        public static string ToString(UnityEngine.Vector3 pos)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", pos.x, pos.y, pos.z);
        }

        public static UnityEngine.Vector3 ToVector3(string text)
        {
            string[] args = text.Split(',');
            // Missing y or z fields become 0, e.g. "1,2" gives (1, 2, 0).
            UnityEngine.Vector3 pos = new UnityEngine.Vector3(
                ToFloat(args[0]),
                ToFloat(args, 1),
                ToFloat(args, 2));

            return pos;
        }

        public static string ToString(UnityEngine.Rect rt)
        {
            // Writes xMin, yMin, width, height, the same order ToRect passes to the Rect(x, y,
            // width, height) constructor, so a rect round-trips.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", rt.xMin, rt.yMin, rt.width, rt.height);
        }

        public static UnityEngine.Rect ToRect(string text)
        {
            string[] args = text.Split(',');
            UnityEngine.Rect rt = new UnityEngine.Rect(
                ToFloat(args[0]),
                ToFloat(args, 1),
                ToFloat(args, 2),
                ToFloat(args, 3));

            return rt;
        }

        public static float ToFloat(string text)
        {
            if (0 == text.Length)
            {
                return 0.0f;
            }

            double ret = 0.0f;

            // A failed parse resets ret to 0, so bad text yields 0. The invariant culture reads
            // the '.' that the ToString overloads write, on any machine.
            double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ret);

            return (float)ret;
        }

        public static double ToDouble(string text)
        {
            double ret = 0.0f;

            // Unlike ToFloat(string), this uses the current culture and default number styles; a
            // failed parse leaves 0.
            double.TryParse(text, out ret);

            return ret;
        }

        public static double ToDouble(string[] arr, uint index)
        {
            if (arr.Length <= index)
            {
                return 0.0d;
            }

            return ToDouble(arr[index]);
        }

        public static double ToDouble(string[] arr, uint index, double default_value)
        {
            if (arr.Length <= index)
            {
                return default_value;
            }

            return ToDouble(arr[index]);
        }

        public static int ToInt(string text)
        {
            int ret = 0;

            // Integer text only: "3.5", "" and out-of-range values fail and return 0.
            int.TryParse(text, out ret);

            return ret;
        }

        public static uint ToUInt(string text)
        {
            uint ret = 0;

            // A negative value such as "-1" fails uint parsing and returns 0.
            uint.TryParse(text, out ret);

            return ret;
        }

        public static string ToString(byte[] inputBytes)
        {
            if (null == inputBytes)
            {
                return "";
            }

            // ToByte uses the same Encoding.Default, so the pair round-trips text that this
            // encoding can represent.
            return Encoding.Default.GetString(inputBytes);
        }

        public static byte[] ToByte(string inputString)
        {
            return Encoding.Default.GetBytes(inputString);
        }

        public static uint[] ToArrayUInt(string str)
        {
            // Each comma-separated field becomes one element, with unparsable or empty fields as
            // 0, e.g. "1,,x,4" gives [1, 0, 0, 4]; an empty input gives the one-element array [0].
            string[] strArr = str.Split(',');
            uint[] intArr = new uint[strArr.Length];
            for (uint i = 0; i < strArr.Length; ++i)
            {
                // i is always below strArr.Length, so the index overload never falls back here; it
                // only forwards to ToUInt(string).
                intArr[i] = ToUInt(strArr, i) ;
            }
            return intArr;
        }

        public static int[] ToArrayInt(string str)
        {
            string[] strArr = str.Split(',');
            int[] intArr = new int[strArr.Length];
            for (uint i = 0; i < strArr.Length; ++i)
            {
                intArr[i] = ToInt(strArr, i);
            }
            return intArr;
        }

        //ip string 转 uint
        public static uint IpStringToUInt(string ip)
        {
            if(string.IsNullOrEmpty(ip))
            {
                return 0;
            }
            uint n1 = 0;
            uint n2 = 0;
            uint n3 = 0;
            uint n4 = 0;
            string[] ips = ip.Split('.');
            if (ips.Length == 4)
            {
                n1 = StringTool.ToUInt(ips[0]);
                n2 = StringTool.ToUInt(ips[1]);
                n3 = StringTool.ToUInt(ips[2]);
                n4 = StringTool.ToUInt(ips[3]);

                return (n1 << 24 | n2 << 16 | n3 << 8 | n4);
            }

            return 0;
        }

        //uint 转 string
         public static string IpUIntToString(uint ip)
        {
 
            uint number1 = 0;
            uint number2 = 0;
            uint number3 = 0;
            uint number4 = 0;
            number1 = (ip & 0xFF000000) >> 24;
            number2 = (ip & 0xFF0000) >> 16;
            number3 = (ip & 0xFF00) >> 8;
            number4 = (ip & 0xFF);
      
            return number1.ToString() + "." + number2.ToString() + "." + number3.ToString() + "." + number4.ToString();
        }

    }
}
