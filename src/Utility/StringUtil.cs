/*
 * Static helpers for counting and classifying characters, splitting and parsing strings,
 * converting Unix-epoch times, drawing random numbers, converting encodings, splitting seconds
 * into hours, minutes and seconds, and building MD5 hex digests. The time methods share the
 * Jan1st1970 field and the DateDefine unit. The one-argument randomInt shares one Random instance.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace CommonScripts.Utility
{
    public class StringUtil
    {
        /// <summary>
        /// This field is public and not readonly, so assigning it shifts every time conversion in
        /// this class.
        /// </summary>
        public static DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        static System.Random random = new System.Random();

        public enum DateDefine
        {
            MilliSecond = 0,
            Second,
            Minute,
            Hour
        }
        /// <summary>
        /// 计算字符串中大写字母的个数
        /// </summary>
        /// <param name="str">要计算的字符串</param>
        /// <returns>大写字母个数</returns>
        public static int CalcUppercaseCharCnt(string str)
        {
            // Accented capitals are not counted, so "ÀBc" gives 1. A null string throws when it is
            // enumerated.
            int upperCnt = 0;
            foreach (char c in str)
            {
                if (c > 64 && c < 91)//A到Z的ascii
                {
                    upperCnt++;
                }
            }

            return upperCnt;
        }

        /// <summary>
        /// 计算字符串中大写字母和中文的个数
        /// </summary>
        /// <param name="str">要计算的字符串</param>
        /// <param name="upperCnt">计数存放引用</param>
        /// <param name="cnCnt">计数存放引用</param>
        public static void CalcUpperCharAndCnCharCnt(string str, ref int upperCnt, ref int cnCnt)
        {
            // Adds to the caller's counters rather than resetting them. Every char at or above 128
            // lands in cnCnt, so "Aé中" adds 1 to upperCnt and 2 to cnCnt.
            foreach (char c in str)
            {
                if (c > 64 && c < 91)//A到Z的ascii
                {
                    upperCnt++;
                }
                else if (c >= 128)
                {
                    cnCnt++;
                }
            }
        }

        /// <summary>
        /// 判断是否是中文,如果　unicode　值　大于 128 肯定是中文
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static bool isChineseStr(char ch)
        {
            // Returns true for any non-ASCII UTF-16 code unit, including accented Latin letters.
            return ch >= 128;
        }

        /// <summary>
        /// 是否是中文字
        /// </summary>
        /// <param name="input"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected bool IsChineseLetter(string input, int index)
        {
            int code = 0;
            // The range checked is the CJK Unified Ideographs block.
            int chfrom = Convert.ToInt32("4e00", 16);    //范围（0x4e00～0x9fff）转换成int（chfrom～chend）
            int chend = Convert.ToInt32("9fff", 16);
            if (input != "")
            {
                // ConvertToUtf32 throws when index is outside the string or points at an unpaired
                // surrogate. For a valid pair it returns the full code point, which is above
                // 0x9fff.
                code = Char.ConvertToUtf32(input, index);    //获得字符串input中指定索引index处字符unicode编码

                if (code >= chfrom && code <= chend)
                {
                    return true;     //当code在中文范围内返回true
                }
                else
                {
                    return false;    //当code不在中文范围内返回false
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <param name="clz"></param>
        /// <returns></returns>
        public static V Clone<V>(V clz)
        {
            // Round-trips the value through BinaryFormatter, so V and everything it references
            // must be marked Serializable or Serialize throws. The result shares no objects with
            // the input.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, clz);
            // Rewinding is required; otherwise Deserialize would start reading from the end of the
            // stream.
            stream.Position = 0;
            return (V)formatter.Deserialize(stream);
        }

        /// <summary>
        /// 如果字符是"1" 返回"True"字符串,其余全部返回"False"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetOneOrZeroToBool(string value)
        {
            if (value == "1") return bool.TrueString;
            return bool.FalseString;
        }
        public static string GetOneOrZeroToBool(int value)
        {
            if (value == 1) return bool.TrueString;
            return bool.FalseString;
        }
        /// <summary>
        /// 分割值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string[] Split(string value, char splitWorld, bool removeEmpty = true)
        {
            if (value == null) return null;
            // Example: "a,,b" split on ',' gives ["a","b"] by default and ["a","","b"] when
            // removeEmpty is false. A null value returns null instead of throwing.
            return value.Split(new char[] { splitWorld }, removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }
        /// <summary>
        /// 将字符串数组loa
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static int[] toInt(string[] arr)
        {
            if (arr != null)
            {
                int[] r = new int[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    // int.Parse throws FormatException on any non-numeric entry, so one bad item
                    // fails the whole array.
                    r[i] = int.Parse(arr[i]);
                }
                return r;
            }
            return null;
        }
        public static float[] toFloat(string[] arr)
        {
            if (arr != null)
            {
                float[] r = new float[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    // float.Parse uses the current culture's decimal separator.
                    r[i] = float.Parse(arr[i]);
                }
                return r;
            }
            return null;
        }
        /// <summary>
        /// 包含标点符号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IncludePunctuation(string value)
        {
            // True if any character is whitespace, falls in a Unicode punctuation category, or is
            // one of the listed symbols. A null value throws.
            return Regex.IsMatch(value, @"[\s\p{P}\n\r=<>$>+￥^ ]");
        }

        public static bool IsCorrectPunctuation(string value)
        {
            // The whole string must be letters, digits, underscores or characters in the CJK range
            // given in the pattern, and may not start or end with an underscore. "ab_1" passes,
            // while "_ab", "ab_" and the empty string fail.
            return Regex.IsMatch(value, @"^(?!_)(?!.*?_$)[a-zA-Z0-9_一-龥]+$");
        }

        public static bool IsNormalPunctuation(string value)
        {
            // True only when the string is non-empty and contains none of the listed symbols,
            // spaces, full-width spaces or line breaks.
            return Regex.IsMatch(value, @"^[^\^!@#$%&*()_+\-\=\|\}\{\[\]\\';"":,./<>?`\r\n　 ]+$");
        }

        public static bool IsNormalUTF8Char(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                // A surrogate marks a character outside the Basic Multilingual Plane, such as many
                // emoji, and any such character makes the result false.
                if (char.IsSurrogate(value, i))
                {
                    return false;
                }
            }
            return true;
        }


        public static long CurrentTime(DateDefine date)
        {
            // Returns the whole units elapsed since the Unix epoch in UTC, truncated toward zero
            // by the cast. An unknown DateDefine falls back to milliseconds.
            switch (date)
            {
                case DateDefine.MilliSecond:
                    return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
                case DateDefine.Second:
                    return (long)(DateTime.UtcNow - Jan1st1970).TotalSeconds;
                case DateDefine.Minute:
                    return (long)(DateTime.UtcNow - Jan1st1970).TotalMinutes;
                case DateDefine.Hour:
                    return (long)(DateTime.UtcNow - Jan1st1970).TotalHours;
                default:
                    return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
            }
        }
        /// <summary>
        /// 当前时间
        /// </summary>
        /// <returns></returns>
        public static DateTime CurrentDateTime()
        {
            // This is local time, unlike the UTC-based methods around it.
            return System.DateTime.Now;
        }
        /// <summary>
        /// 获取UTC时间
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(long second, DateDefine date = DateDefine.Second)
        {
            // The parameter is in the unit given by date, not always seconds: 90 with Minute gives
            // the epoch plus 90 minutes. The result has DateTimeKind.Utc.
            switch (date)
            {
                case DateDefine.MilliSecond:
                    return Jan1st1970 + new TimeSpan(second * TimeSpan.TicksPerMillisecond);
                case DateDefine.Second:
                    return Jan1st1970 + new TimeSpan(second * TimeSpan.TicksPerSecond);
                case DateDefine.Minute:
                    return Jan1st1970 + new TimeSpan(second * TimeSpan.TicksPerMinute);
                case DateDefine.Hour:
                    return Jan1st1970 + new TimeSpan(second * TimeSpan.TicksPerHour);
                default:
                    return Jan1st1970 + new TimeSpan(second * TimeSpan.TicksPerMillisecond);
            }
        }
        /// <summary>
        /// 获取当前时间的UTC
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static long GetCurrentTimeTick(long second, DateDefine date = DateDefine.Second)
        {
            // Returns how many units of date have passed since the given value, that is, now minus
            // a timestamp in the same unit.
            return StringUtil.CurrentTime(date) - second;
        }

        public static bool IsPastTime(long pastTick, DateDefine date = DateDefine.Second)
        {
            // True once the current time is strictly after pastTick in the same unit; equal values
            // return false.
            return (StringUtil.CurrentTime(date) - pastTick) > 0;
        }

        public static string toStrOrEmp(object obj)
        {
            if (obj == null) return string.Empty;
            return obj.ToString();
        }

        public static int randomInt(int range)
        {
            // Returns a value from 0 up to range minus 1. A range of 0 returns 0, and a negative
            // range throws ArgumentOutOfRangeException.
            return random.Next(range);
        }

        public static int randomInt(int seed, int range)
        {
            // A fresh generator is made on each call, so the same seed and range always give the
            // same number.
            return new System.Random(seed).Next(range);
        }

        public static string TransGB2312ToUTF8(string data)
        {
            // Characters that GB2312 cannot represent are replaced during encoding. The result is
            // therefore the input with those characters substituted, since the UTF-8 round trip
            // keeps the rest unchanged.
            var gb2312 = Encoding.GetEncoding("gb2312");
            var bytes = gb2312.GetBytes(data);
            bytes = Encoding.Convert(gb2312, Encoding.UTF8, bytes);
            return Encoding.UTF8.GetString(bytes);
        }

        public static string GetUTF8String(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        public static byte[] GetUTF8Bytes(string data)
        {
            return Encoding.UTF8.GetBytes(data);
        }

        public static int GetTimePerHour(long tick)
        {
            // The three GetTimePer methods split a count of seconds: 3725 gives 1 hour here, (3725
            // % 3600) / 60 = 2 minutes, and 3725 % 60 = 5 seconds. Hours are not wrapped at 24.
            return (int)(tick / 3600);
        }

        /// <summary>
        /// 获取秒分解后的分
        /// </summary>
        /// <param name="tick"></param>
        /// <returns></returns>
        public static int GetTimePerMinute(long tick)
        {
            return (int)(tick % 3600) / 60;
        }

        /// <summary>
        /// 获取秒分解后的秒
        /// </summary>
        /// <param name="tick"></param>
        /// <returns></returns>
        public static int GetTimePerSec(long tick)
        {
            return (int)(tick % 60);
        }

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="pass"></param>
        /// <returns></returns>
        public static string MakeMD5PassString(string pass)
        {
            // Hashes the UTF-8 bytes and writes each byte as two uppercase hex digits, giving a
            // 32-character string.
            byte[] hashs = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pass));
            StringBuilder sb = new StringBuilder();
            foreach (byte hash in hashs)
            {
                sb.Append(hash.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
