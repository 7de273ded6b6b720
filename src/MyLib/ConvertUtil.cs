/*
 * Converts loosely typed values, typically columns read through ADO.NET, into CLR primitives,
 * dates and strings, and turns values back into database parameters, SQL literal text and
 * DbType/SqlDbType pairs. Every To<Type>(object, default) method follows the same path:
 * GetObjectValue maps DBNull to null, null returns the default, a string goes through TryParse,
 * and any other type goes through System.Convert. The result is that bad text yields the default
 * while an unconvertible non-string value throws. ToDestinationType and ToDbValue(Type, object)
 * send each target type to those converters, and otherwise to a TypeDescriptor converter. A lazily
 * built static table links .NET types to DbType and SqlDbType, and the Find overloads return a
 * string entry when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;

namespace MyLib
{
    /// <summary>
    /// 类型转换工具
    /// </summary>
    /// <remarks>
    /// DateTime.MinValue类型的值不支持ADO.NET
    /// 使用此类型时,一定要注意是否支持
    /// </remarks>
    public class ConvertUtil
    {
        /// <summary>
        ///  将Object型数据转换为布尔型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>boolean型</returns>
        public static bool ToBoolean(object value)
        {
            // With false as the default, null, DBNull and unparsable text such as "yes" all come
            // back as false.
            return ToBoolean(value, false);
        }

        /// <summary>
        ///  将Object型数据转换为布尔型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>boolean型</returns>
        public static bool ToBoolean(object value, bool defaultValue)
        {
            // Mapping DBNull to null first sends an empty database column to defaultValue instead
            // of letting it reach Convert.ToBoolean, which throws InvalidCastException for DBNull.
            value = GetObjectValue(value);

            if (value == null)
            {
                return defaultValue;
            }

            if (value is string)
            {
                bool b;
                // bool.TryParse accepts only "True" or "False" text, in any letter case. Anything
                // else falls through to the numeric-text check below.
                if (bool.TryParse(value.ToString(), out b))
                {
                    return b;
                }
                else
                {
                    string sValue;
                    if (value == null)
                        sValue = "";
                    else
                        sValue = value.ToString();

                    // After trimming, " 1 " gives true and "0" gives false. Other text, such as
                    // "2" or "on", returns defaultValue.
                    if (sValue.Trim() == "1")
                        return true;
                    else if (sValue.Trim() == "0")
                        return false;
                    else
                        return defaultValue;

                }
            }
            else if (value is Int32 || value is Int16 || value is Int64)
            {
                // Only boxed Int16, Int32 and Int64 values take this branch, and widening them to
                // long lets one comparison cover all three. Unlike Convert.ToBoolean, only 1 and 0
                // are accepted, so (short)5 returns defaultValue rather than true.
                long num = Convert.ToInt64(value);
                if (num == 1)
                {
                    return true;
                }
                else if (num == 0)
                {
                    return false;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Remaining types, such as bool, byte, double and decimal, go to
                // Convert.ToBoolean, where any nonzero number is true (for example 2.5 gives
                // true). A type with no boolean conversion throws here instead of returning
                // defaultValue.
                return Convert.ToBoolean(value);
            }
           
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>byte型</returns>
        public static byte ToByte(object value)
        {
            // A default of 0 makes failed string parses indistinguishable from a real zero.
            return ToByte(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>byte型</returns>
        public static byte ToByte(object value, byte defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                byte b;
                // byte.TryParse rejects text outside 0 to 255, such as "256" or "-1", and also
                // rejects decimals such as "1.0". All of these return defaultValue.
                if (byte.TryParse(value.ToString(), out b))
                {
                    return b;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Non-string numbers go through Convert.ToByte. It throws OverflowException for
                // 300 or -1 and rounds fractional values to the nearest even integer, so 2.5 gives
                // 2.
                return Convert.ToByte(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为char型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>char型</returns>
        public static char ToChar(object value)
        {
            // '\0' is the default, so a failed conversion gives the null character.
            return ToChar(value, '\0');
        }
        /// <summary>
        ///  将Object型数据转换为char型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>char型</returns>
        public static char ToChar(object value, char defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                char c;
                // char.TryParse succeeds only for text that is exactly one character long, so "ab"
                // and "" return defaultValue.
                if (char.TryParse(value.ToString(), out c))
                {
                    return c;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToChar handles integral values within the char range. It throws
                // InvalidCastException for bool, double, decimal and DateTime values, so those
                // never reach defaultValue.
                return Convert.ToChar(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为短日期字符串。
        /// </summary>
        /// <param name="obj">被转换对象的值</param>
        /// <returns>字符串型</returns>
        public static String ToShortDateString(object obj)
        {
            // Null, DBNull and whitespace-only text return "" before any parsing is tried.
            if (obj == DBNull.Value || obj == null)
            {
                return "";
            }

            if (obj.ToString().Trim() == "")
            {
                return "";
            }

            // Non-blank text that fails to parse becomes DateTime.MinValue in ToDateTime. That
            // case prints the minimum date in the current culture's short format rather than "".
            return ConvertUtil.ToDateTime(obj).ToShortDateString();
        }

        /// <summary>
        ///  将Object型数据转换为DateTime。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>DateTime型</returns>
        public static DateTime ToDateTime(object value)
        {
            // DateTime.MinValue as the default lets callers such as ToShortDateString(string)
            // treat that value as the failure marker.
            return ToDateTime(value, DateTime.MinValue);
        }

        public static string ToDateString(DateTime value)
        {
            // Builds the date as year-month-day by hand instead of with a format string. Month and
            // day are zero-padded to two digits, so month 3 prints as "03", but the year is not
            // padded.
            return value.Year + "-" + value.Month.ToString().PadLeft(2, '0') + "-" + value.Day.ToString().PadLeft(2, '0');
        }

        public static string ToDateTimeString(DateTime value)
        {
            // Appends a 24-hour time with each part padded to two digits, so 9:05:07 in the
            // evening prints as "21:05:07".
            return value.Year + "-" + value.Month.ToString().PadLeft(2, '0') + "-" + value.Day.ToString().PadLeft(2, '0') + " "
                + value.Hour.ToString().PadLeft(2, '0') + ":" + value.Minute.ToString().PadLeft(2, '0') + ":" + value.Second.ToString().PadLeft(2, '0');
        }      

        public static string ToMinDateTimeString(DateTime value)
        {
            // Keeps only the date part of value and attaches the fixed time text "0:00:01"; the
            // time held in value is discarded.
            return value.Year + "-" + value.Month.ToString().PadLeft(2, '0') + "-" + value.Day.ToString().PadLeft(2, '0') + " "
                 + "0:00:01";
        }

        public static string ToMaxDateTimeString(DateTime value)
        {
            // Keeps only the date part of value and attaches the fixed time 23:59:59.
            return value.Year + "-" + value.Month.ToString().PadLeft(2, '0') + "-" + value.Day.ToString().PadLeft(2, '0') + " "
                + "23:59:59";
        }

        public static DateTime ToMinDateTime(DateTime value)
        {
            string val = value.Year + "-" + value.Month.ToString().PadLeft(2, '0') + "-" + value.Day.ToString().PadLeft(2, '0') + " "
                 + "0:00:01";
            // The built text is parsed back through ToDateTime(object), which uses
            // DateTime.TryParse with the current culture. The result is the date of value at
            // 00:00:01 with no fractional seconds.
            return ToDateTime(val);
        }

        public static DateTime ToMaxDateTime(DateTime value)
        {
            string val = value.Year + "-" + value.Month.ToString().PadLeft(2, '0') + "-" + value.Day.ToString().PadLeft(2, '0') + " "
                + "23:59:59";
            // The result is the same date at 23:59:59 with zero milliseconds, built by the same
            // round-trip through text.
            return ToDateTime(val);
        }

        public static string ToTimeString(DateTime value)
        {
            // Returns only hours and minutes, each padded to two digits; seconds are dropped.
            return value.Hour.ToString().PadLeft(2, '0') + ":" + value.Minute.ToString().PadLeft(2, '0');
        }

        /// <summary>
        ///  将Object型数据转换为DateTime。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>DateTime型</returns>
        /// <remarks>
        /// DateTime.MinValue类型的值不支持ADO.NET
        /// 使用此类型时,一定要注意是否支持
        /// </remarks>
        public static DateTime ToDateTime(object value, DateTime defaultValue)
        {
            // The same DBNull-to-null step as the numeric converters, so an empty column returns
            // defaultValue.
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                DateTime date;
                // DateTime.TryParse reads text using the current culture, so whether "03/04" means
                // March or April depends on the thread's culture.
                if (DateTime.TryParse(value.ToString(), out date))
                {
                    return date;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Non-string values go to Convert.ToDateTime. A DateTime passes through unchanged,
                // while numbers and bools throw InvalidCastException rather than returning
                // defaultValue.
                return Convert.ToDateTime(value);
            }
        }

        /// <summary>
        /// A string argument binds to this overload at compile time, not to the object overload.
        /// Blank or unparsable text gives "" here, because it parses to the DateTime.MinValue
        /// failure marker.
        /// </summary>
        public static string ToShortDateString(string value)
        {
            DateTime convertValue = ConvertUtil.ToDateTime(value);
            // Text that really is the minimum date also gives "", because MinValue doubles as the
            // failure marker.
            if (convertValue == DateTime.MinValue)
            {
                return "";
            }
            return convertValue.ToShortDateString();
        }

        public static string ToShortDateString(DateTime value)
        {
            // DateTime.MinValue is treated as "no date" and shown as an empty string.
            if (value == DateTime.MinValue)
            {
                return "";
            }
            return value.ToShortDateString();
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>decimal型</returns>
        public static decimal ToDecimal(object value)
        {
            // Default 0, so text such as "abc" gives 0m.
            return ToDecimal(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>decimal型</returns>
        public static decimal ToDecimal(object value, decimal defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                Decimal d;
                // Decimal.TryParse uses the current culture's separators, so "1,5" parses as 1.5
                // in some cultures and as 15 in others.
                if (Decimal.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Non-string values go to Convert.ToDecimal, which throws OverflowException for
                // double.NaN or for a magnitude beyond the decimal range.
                return Convert.ToDecimal(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>double型</returns>
        public static double ToDouble(object value)
        {
            // Default 0, so unparsable text gives 0.0.
            return ToDouble(value,0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>double型</returns>
        public static double ToDouble(object value, double defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                Double d;
                // Double.TryParse accepts exponents and thousands separators in the current
                // culture, so "1e3" gives 1000.
                if (Double.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                return Convert.ToDouble(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>short型</returns>
        public static short ToInt16(object value)
        {
            // Default 0 for the Int16 conversion.
            return ToInt16(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>short型</returns>
        public static short ToInt16(object value, short defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                short d;
                // Text outside -32768 to 32767, such as "40000", or text with a fraction, such as
                // "1.5", returns defaultValue.
                if (Int16.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToInt16 throws OverflowException for 40000 and rounds fractional values
                // to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4.
                return Convert.ToInt16(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>int型</returns>
        public static int ToInt32(object value)
        {
            // Default 0 for the Int32 conversion.
            return ToInt32(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>int型</returns>
        public static int ToInt32(object value, int defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                int i;
                // Int32.TryParse rejects "12.0" and "3000000000", and both return defaultValue.
                if (Int32.TryParse(value.ToString(), out i))
                {
                    return i;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Here a boxed double 12.5 becomes 12 and 13.5 becomes 14 (round to even), while
                // 3000000000L throws OverflowException.
                return Convert.ToInt32(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>long型</returns>
        public static long ToInt64(object value)
        {
            // Default 0 for the Int64 conversion.
            return ToInt64(value,0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>long型</returns>
        public static long ToInt64(object value, long defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                long d;
                // Text beyond the long range, or with a fractional part, returns defaultValue.
                if (Int64.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToInt64 rounds fractional values to the nearest even integer and throws
                // OverflowException for values beyond the long range.
                return Convert.ToInt64(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>sbyte型</returns>
        public static sbyte ToSByte(object value)
        {
            // Default 0 for the SByte conversion.
            return ToSByte(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>sbyte型</returns>
        public static sbyte ToSByte(object value, sbyte defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                sbyte d;
                // sbyte.TryParse accepts only -128 to 127, so "200" returns defaultValue.
                if (sbyte.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToSByte throws OverflowException for 200 rather than wrapping it around.
                return Convert.ToSByte(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>float型</returns>
        public static float ToSingle(object value)
        {
            // Default 0 for the Single conversion.
            return ToSingle(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>float型</returns>
        public static float ToSingle(object value, float defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                float d;
                // float.TryParse reads text with the current culture; values too large for float
                // become infinity rather than failing.
                if (float.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToSingle narrows double and decimal values, so precision beyond about
                // seven significant digits is lost.
                return Convert.ToSingle(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>ushort型</returns>
        public static ushort ToUInt16(object value)
        {
            // Default 0 for the UInt16 conversion.
            return ToUInt16(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>ushort型</returns>
        public static ushort ToUInt16(object value, ushort defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                ushort d;
                // Negative text such as "-1" and text above 65535 both return defaultValue.
                if (ushort.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToUInt16 throws OverflowException for a boxed -1 or 70000.
                return Convert.ToUInt16(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>uint型</returns>
        public static uint ToUInt32(object value)
        {
            // Default 0 for the UInt32 conversion.
            return ToUInt32(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>uint型</returns>
        public static uint ToUInt32(object value, uint defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                uint d;
                // uint.TryParse rejects negative text and text above 4294967295, and both return
                // defaultValue.
                if (uint.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToUInt32 throws OverflowException for negative or too-large numbers.
                return Convert.ToUInt32(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>ulong型</returns>
        public static ulong ToUInt64(object value)
        {
            // Default 0 for the UInt64 conversion.
            return ToUInt64(value, 0);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>ulong型</returns>
        public static ulong ToUInt64(object value, ulong defaultValue)
        {
            value = GetObjectValue(value);
            if (value == null)
                return defaultValue;

            if (value is string)
            {
                ulong d;
                // Negative text returns defaultValue rather than wrapping around.
                if (ulong.TryParse(value.ToString(), out d))
                {
                    return d;
                }
                else
                {
                    return defaultValue;
                }
            }
            else
            {
                // Convert.ToUInt64 throws OverflowException for any negative number.
                return Convert.ToUInt64(value);
            }
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <returns>string型</returns>
        public static string ToString(object value)
        {
            // Both null and DBNull give "", so callers never receive null from this overload.
            value = GetObjectValue(value);
            if (value == null)
            {
                return "";
            }

            // Convert.ToString formats numbers and dates with the current culture, so 1.5 may
            // print as "1,5".
            return Convert.ToString(value);
        }

        /// <summary>
        ///  将Object型数据转换为必须型数据。
        /// </summary>
        /// <param name="value">被转换对象的值</param>
        /// <param name="defaultValue">转换失败使用的默认值</param>
        /// <returns>string型</returns>
        public static string ToString(object value, string defaultValue)
        {
            // Only null and DBNull yield defaultValue; an empty string stays "".
            value = GetObjectValue(value);
            if (value == null)
            {
                return defaultValue;
            }

            return Convert.ToString(value);
        }


        /// <summary>
        /// 将Value值传从数据库中读取出来的，转化成相应的值，这样才不至于保存数据是报错。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object GetObjectValue(object value)
        {
            // Only DBNull is replaced. Every other value, including empty strings, passes through
            // unchanged, and each typed converter above relies on this first step.
            if (value == DBNull.Value)
            {
                value = null;
            }
            return value;
        }

        /// <summary>
        /// 将value值转化成数据库存储的类型，这样才不至于保存数据是报错。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ToDbValue(object value)
        {
            // The reverse of GetObjectValue: null becomes DBNull.Value, so a parameter built from
            // it is sent as SQL NULL.
            if (value == null)
            {
                return DBNull.Value;
            }

            return value;

        }

        /// <summary>
        /// 将DateTime型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">DateTime数据</param>
        /// <returns>字符串型</returns>
        /// 
        public static string ToSqlString(DateTime value)
        {
            // Comparing Date means any time on the first day of year 1 counts as "no date". That
            // day is returned as the unquoted literal null.
            if (value.Date == DateTime.MinValue)
            {
                return "null";
            }

            // DateTime.ToString uses the current culture's format and adds no quotes, so the
            // caller supplies the quoting.
            return value.ToString();
        }

        /// <summary>
        /// 将string型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">string数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(String value)
        {
            // Trims the text and doubles each single quote, so it's becomes it''s. No surrounding
            // quotes are added.
            return Convert.ToString(value).Trim().Replace("'", "''");
        }

        /// <summary>
        /// 将int型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">int型数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(Int32 value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// 将short型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">short型数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(Int16 value)
        {
            return Convert.ToString(value);
        }
        /// <summary>
        /// 将long型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">long型数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(Int64 value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// 将decimal型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">decimal型数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(Decimal value)
        {
            // Convert.ToString follows the current culture, so in a culture with a comma decimal
            // separator 1.5m is written as "1,5".
            return Convert.ToString(value);
        }
        /// <summary>
        /// 将double型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">double型数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(double value)
        {
            // As with decimal, the output depends on the culture, and a double may print in
            // exponent form, such as "1E+20".
            return Convert.ToString(value);
        }

        /// <summary>
        /// 将float型数据转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">float型数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(float value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// 将任意类型转换为SQL语句适用的字符串..
        /// </summary>
        /// <param name="value">任意类型的数据</param>
        /// <returns>字符串型</returns>
        public static string ToSqlString(object value)
        {
            // The order of checks matters: null and DBNull become the literal null before any type
            // test. Each type check then matches the exact boxed type and sends it to its typed
            // overload.
            if (value == null)
                return "null";

            if (value == DBNull.Value)
                return "null";

            if (value is DateTime)
                return ToSqlString((DateTime)value);

            if (value is Int32)
                return ToSqlString((Int32)value);

            if (value is Int16)
                return ToSqlString((Int16)value);

            if (value is Int64)
                return ToSqlString((Int64)value);

            if (value is Decimal)
                return ToSqlString((Decimal)value);
             
            if (value is Double)
                return ToSqlString((double)value); 

            if (value is Single)
                return ToSqlString((Single)value); 
            // Any other type, such as bool, Guid or byte, is turned into text and escaped like a
            // string, so true becomes True.
            return ToSqlString(Convert.ToString(value));
        }

        /// <summary>
        /// 数据类型映射
        /// </summary>
        private struct DbTypeMapEntry
        {
            /// <summary>
            /// DbTypeMapEntry is a struct, so List.Find returns default(DbTypeMapEntry) with a null
            /// Type when nothing matches. The Find methods below test for that.
            /// </summary>
            public Type Type;
            public DbType DbType;
            public SqlDbType SqlDbType;

            public DbTypeMapEntry(Type type, DbType dbType, SqlDbType sqlDbType)
            {
                this.Type = type;
                this.DbType = dbType;
                this.SqlDbType = sqlDbType;
            }
        }


        /// <summary>
        /// Cache for the mapping table; it stays null until DbTypeList is first read.
        /// </summary>
        private static List<DbTypeMapEntry> _DbTypeList;

        /// <summary>
        /// 数据类型映射列表
        /// </summary>
        private static List<DbTypeMapEntry> DbTypeList
        {
            get
            {
                // Two threads may each build a list at the same time. Both lists hold the same
                // entries, so lookups give the same answers whichever assignment is kept.
                if (_DbTypeList == null)
                {
                    // Filled before it is published, so another thread never sees a part of it.
                    List<DbTypeMapEntry> list = new List<DbTypeMapEntry>();
                    // Each DbType and SqlDbType appears only once in this table, so reverse
                    // lookups are unambiguous. Types not listed here, such as float, char or int?,
                    // fall back to the string entry.
                    DbTypeMapEntry a = new DbTypeMapEntry(typeof(Boolean), DbType.Boolean, SqlDbType.Bit);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Byte), DbType.Byte, SqlDbType.TinyInt);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Byte[]), DbType.Binary, SqlDbType.Image);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(DateTime), DbType.DateTime, SqlDbType.DateTime);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Decimal), DbType.Decimal, SqlDbType.Decimal);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Double), DbType.Double, SqlDbType.Float);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Guid), DbType.Guid, SqlDbType.UniqueIdentifier);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Int16), DbType.Int16, SqlDbType.SmallInt);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Int32), DbType.Int32, SqlDbType.Int);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Int64), DbType.Int64, SqlDbType.BigInt);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(Object), DbType.Object, SqlDbType.Variant);
                    list.Add(a);
                    a = new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.VarChar);
                    list.Add(a);
                    _DbTypeList = list;
                }
                return _DbTypeList;
            }

        }

        /// <summary>
        /// 转换成.net类型
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static Type ToNetType(DbType dbType)
        {
            // A DbType missing from the table, such as DbType.Single or DbType.AnsiString, maps to
            // typeof(String).
            return Find(dbType).Type;
        }
        /// <summary>
        /// 转换成.net类型
        /// </summary>
        /// <param name="sqlDbType"></param>
        /// <returns></returns>
        public static Type ToNetType(SqlDbType sqlDbType)
        {
            // SqlDbType values not in the table, such as NVarChar, Text or Real, map to
            // typeof(String).
            return Find(sqlDbType).Type;
        }

        /// <summary>
        /// 转换成Db类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DbType ToDbType(Type type)
        {
            // The lookup uses exact Type equality, so typeof(int?) or a subclass gets
            // DbType.String.
            return Find(type).DbType;
        }

        /// <summary>
        /// 转换成Db类型
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DbType ToDbType(object obj)
        {
            if (obj == null)
            {
                // No type can be read from null, so null is reported as a string.
                return DbType.String;
            }

            // Uses the runtime type: a boxed 5 gives DbType.Int32, and a char gives DbType.String
            // by the fallback.
            return Find(obj.GetType()).DbType;
        }

        /// <summary>
        /// 转换成Db类型
        /// </summary>
        /// <param name="sqlDbType"></param>
        /// <returns></returns>
        public static DbType ToDbType(SqlDbType sqlDbType)
        {
            // For example, SqlDbType.Image gives DbType.Binary, and an unmapped SqlDbType gives
            // DbType.String.
            return Find(sqlDbType).DbType;
        }

        /// <summary>
        /// 转换成Sql类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static SqlDbType ToSqlDbType(Type type)
        {
            // For example, byte[] gives SqlDbType.Image and string gives SqlDbType.VarChar.
            return Find(type).SqlDbType;
        }

        /// <summary>
        /// 转换成Sql类型
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static SqlDbType ToSqlDbType(DbType dbType)
        {
            // An unmapped DbType gives SqlDbType.VarChar through the string fallback.
            return Find(dbType).SqlDbType;
        }

        private static DbTypeMapEntry Find(Type type)
        {
            // List.Find returns the first entry whose Type equals the argument exactly;
            // inheritance is not considered.
            DbTypeMapEntry dme = DbTypeList.Find(p => p.Type == type);
            // A null Type means Find returned the default struct, so no entry matched. A new
            // string entry is returned and the table is left unchanged.
            if (dme.Type == null)
            {
                //默认string类型
                return new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.VarChar);
            }
            return dme;
        }

        private static DbTypeMapEntry Find(DbType dbType)
        {
            // The first matching entry wins; because each DbType is listed once, at most one can
            // match.
            DbTypeMapEntry dme = DbTypeList.Find(p => p.DbType == dbType);
            if (dme.Type == null)
            {
                //默认string类型
                return new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.VarChar);
            }
            return dme;
        }

        private static DbTypeMapEntry Find(SqlDbType sqlDbType)
        {
            // The same no-match test applies; for example, SqlDbType.NVarChar is not listed, so
            // this falls back to the string entry.
            DbTypeMapEntry dme = DbTypeList.Find(p => p.SqlDbType == sqlDbType);
            if (dme.Type == null)
            {
                //默认string类型
                return new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.VarChar);
            }
            return dme;
        }

        /// <summary>
        /// 转换成byte[]
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Byte[] ToBytes(Stream stream)
        {
            // The buffer is sized from Length, so the stream must support Length and Seek. It is
            // filled from the start, as many reads as that takes, and afterwards the position is
            // reset to 0.
            Byte[] result = new Byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            int read = 0;
            int count;
            // The loop ends when the buffer is full or Read returns 0. If the stream ends before
            // Length bytes, the remaining bytes stay zero.
            while (read < result.Length && (count = stream.Read(result, read, result.Length - read)) > 0)
            {
                read += count;
            }
            stream.Seek(0, SeekOrigin.Begin);
            return result;
        }

        /// <summary>
        /// 转换成stream
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Stream ToStream(Byte[] bytes)
        {
            // MemoryStream wraps the given array without copying it, so writes through the stream
            // change the caller's array. The stream cannot grow beyond the array's length.
            Stream result = new MemoryStream(bytes);
            return result;
        }

        /// <summary>
        /// 判断字符串是否可装换为整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInt(string value)
        {
            try
            {
                // Convert.ToInt32(string) returns 0 for null, so IsInt(null) is true. "" and
                // "3000000000" throw, so they give false.
                Convert.ToInt32(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断字符串是否可装换为浮点数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDecimal(string value)
        {
            try
            {
                // Null text converts to 0, so IsDecimal(null) is true; the parse uses the current
                // culture.
                Convert.ToDecimal(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断字符串是否可装换为布尔值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsBoolean(string value)
        {
            try
            {
                // Only "true" or "false" text, in any case, passes, plus null. So IsBoolean("1")
                // is false even though ToBoolean("1") returns true.
                Convert.ToBoolean(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断字符串是否可装换为日期
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDateTime(string value)
        {
            try
            {
                // Null text converts to DateTime.MinValue, so IsDateTime(null) is true.
                Convert.ToDateTime(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 强制转换类型到目标类型
        /// </summary>
        /// <param name="destinationType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ToDestinationType(Type destinationType, object value)
        {
            try
            {
                // Null is returned as null even when destinationType is a value type such as int.
                if (value == null)
                    return null;

                // An exact type match returns the same object without conversion.
                if (destinationType.Equals(value.GetType()))
                    return value;

                // The listed targets use the lenient converters above, so unparsable text gives a
                // default instead of throwing. For example, typeof(int) with "abc" gives 0, and
                // typeof(DateTime) with "abc" gives DateTime.MinValue.
                if (destinationType.Equals(typeof(Int32)))
                    return ToInt32(value);
                else if (destinationType.Equals(typeof(Int16)))
                    return ToInt16(value);
                else if (destinationType.Equals(typeof(Int64)))
                    return ToInt64(value);
                else if (destinationType.Equals(typeof(decimal)))
                    return ToDecimal(value);
                else if (destinationType.Equals(typeof(DateTime)))
                    return ToDateTime(value);
                else if (destinationType.Equals(typeof(Double)))
                    return ToDouble(value);
                else if (destinationType.Equals(typeof(Boolean)))
                    return ToBoolean(value);
                else if (destinationType.Equals(typeof(Byte)))
                    return ToByte(value);

                // Other targets, such as Guid, enums or float, use the TypeDescriptor converter
                // for destinationType, which throws when it cannot convert from the source type.
                object obj = TypeDescriptor.GetConverter(destinationType).ConvertFrom(value);
                return obj;
            }
            catch
            {
                try
                {
                    // The retry converts from the value's text form, which helps converters that
                    // accept strings but not the original type.
                    object obj = TypeDescriptor.GetConverter(destinationType).ConvertFrom(ToString(value));
                    return obj;
                }
                catch (Exception e)
                {
                    // Only the message of the second failure is kept, and no inner exception is
                    // attached.
                    throw new FormatException("Can not convert value  to " + destinationType.ToString() + ", " + e.Message);
                }
            }
        }

        /// <summary>
        /// 强制转换类型到数据库类型
        /// </summary>
        /// <param name="destinationType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ToDbValue(DbType destinationType, object value)
        {
            // The DbType is first mapped to a .NET type, so an unmapped DbType makes the value
            // convert to string.
            Type netType = ToNetType(destinationType);

            return ToDbValue(netType, value);
        }

        /// <summary>
        /// 强制转换类型到数据库类型
        /// </summary>
        /// <param name="destinationType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object ToDbValue(Type destinationType, object value)
        {
            try
            {
                // Unlike ToDestinationType, both null and DBNull give DBNull.Value, which suits a
                // parameter value.
                if (value == null || value == DBNull.Value)
                    return DBNull.Value;

                if (destinationType.Equals(value.GetType()))
                    return value;

                // Uses the same lenient typed converters, so bad text stored into an int column
                // becomes 0.
                if (destinationType.Equals(typeof(Int32)))
                    return ToInt32(value);
                else if (destinationType.Equals(typeof(Int16)))
                    return ToInt16(value);
                else if (destinationType.Equals(typeof(Int64)))
                    return ToInt64(value);
                else if (destinationType.Equals(typeof(decimal)))
                    return ToDecimal(value);
                else if (destinationType.Equals(typeof(DateTime)))
                    return ToDateTime(value);
                else if (destinationType.Equals(typeof(Double)))
                    return ToDouble(value);
                else if (destinationType.Equals(typeof(Boolean)))
                    return ToBoolean(value);
                else if (destinationType.Equals(typeof(Byte)))
                    return ToByte(value);

                // Other targets go through the TypeDescriptor converter, with a retry from the
                // value's text form if that throws.
                object obj = TypeDescriptor.GetConverter(destinationType).ConvertFrom(value);
                return obj;
            }
            catch
            {
                try
                {
                    object obj = TypeDescriptor.GetConverter(destinationType).ConvertFrom(ToString(value));
                    return obj;
                }
                catch (Exception e)
                {
                    // When both attempts fail, a FormatException carrying the second error's
                    // message is thrown.
                    throw new FormatException("Can not convert value  to " + destinationType.ToString() + ", " + e.Message);
                }
            }
        }
    }
}
