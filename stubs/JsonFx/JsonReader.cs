// Stand-in for JsonFx 1.x's JsonReader (JsonFx.Json). Parsing is handed to Newtonsoft.Json; the result keeps
// JsonFx 1.x's data model: an object is a Dictionary<string, object>; an array whose items all have one type
// is an array of that type (Dictionary<string, object>[], int[], string[]…), otherwise (mixed, or empty)
// object[]; an integer is an int (a long only when too big); a number with a fraction or exponent is a
// double; dates stay strings. Deserialize<T> then converts that into T: classes and structs by their public
// fields and properties (JsonIgnore honoured, unknown keys skipped), arrays, lists, dictionaries, enums by
// name, and strings to numbers, booleans and dates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Newtonsoft.Json;

namespace JsonFx.Json
{
    /// <summary>
    /// Only the static entry points exist here, whereas JsonFx 1.x's reader can also be built over
    /// a string or TextReader, with reader settings, and then deserialized.
    /// </summary>
    public class JsonReader
    {
        /// <summary>Reads JSON text into the untyped model; null for empty text.</summary>
        public static object Deserialize(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            using (var reader = new JsonTextReader(new StringReader(value)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                reader.MaxDepth = null;
                if (!ReadToken(reader)) return null;
                return ReadValue(reader);
            }
        }

        /// <summary>Reads JSON text into a T.</summary>
        public static T Deserialize<T>(string value)
        {
            object result = Coerce(Deserialize(value), typeof(T));
            return result == null ? default(T) : (T)result;
        }

        #region Reading
        static bool ReadToken(JsonTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment) return true;
            }
            return false;
        }

        static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                {
                    var obj = new Dictionary<string, object>();
                    while (ReadToken(reader) && reader.TokenType != JsonToken.EndObject)
                    {
                        string name = (string)reader.Value;
                        ReadToken(reader);
                        obj[name] = ReadValue(reader);
                    }
                    return obj;
                }
                case JsonToken.StartArray:
                {
                    var items = new List<object>();
                    while (ReadToken(reader) && reader.TokenType != JsonToken.EndArray) items.Add(ReadValue(reader));
                    return ToArray(items);
                }
                case JsonToken.Integer:
                    if (reader.Value is BigInteger)
                    {
                        var big = (BigInteger)reader.Value;
                        return big >= (BigInteger)decimal.MinValue && big <= (BigInteger)decimal.MaxValue ? (object)(decimal)big : (double)big;
                    }
                    long l = Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
            }
            throw new JsonReaderException("Unexpected token " + reader.TokenType + " at " + reader.Path);
        }

        /// <summary>An array of the items' common type, or object[] when they have none (mixed, nulls among values, or empty).</summary>
        static Array ToArray(List<object> items)
        {
            Type common = null;
            bool hasNull = false;
            foreach (var item in items)
            {
                if (item == null)
                {
                    hasNull = true;
                    continue;
                }
                Type t = item.GetType();
                if (common == null || common.IsAssignableFrom(t)) common = common ?? t;
                else if (t.IsAssignableFrom(common)) common = t;
                else
                {
                    common = typeof(object);
                    break;
                }
            }
            if (common == null || (hasNull && common.IsValueType)) common = typeof(object);
            Array array = Array.CreateInstance(common, items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
            return array;
        }
        #endregion

        #region Typed conversion
        static readonly Dictionary<Type, Dictionary<string, MemberInfo>> s_Members = new Dictionary<Type, Dictionary<string, MemberInfo>>();

        internal static object Coerce(object value, Type type)
        {
            if (type == typeof(object)) return value;
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value)) return value;

            if (type.IsEnum)
            {
                var s = value as string;
                return s != null ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
            }
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime) && value is string) return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            var dict = value as Dictionary<string, object>;
            if (dict != null) return IsDictionary(type) ? CoerceDictionary(dict, type) : CoerceObject(dict, type);

            var array = value as Array;
            if (array != null) return CoerceList(array, type);

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static bool IsDictionary(Type type)
        {
            return typeof(IDictionary).IsAssignableFrom(type)
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>));
        }

        static object CoerceDictionary(Dictionary<string, object> dict, Type type)
        {
            Type keyType = typeof(string), valueType = typeof(object);
            Type generic = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>)
                ? type : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (generic != null)
            {
                keyType = generic.GetGenericArguments()[0];
                valueType = generic.GetGenericArguments()[1];
            }
            if (type.IsInterface) type = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
            var result = (IDictionary)Activator.CreateInstance(type, true);
            foreach (var kv in dict) result[Coerce(kv.Key, keyType)] = Coerce(kv.Value, valueType);
            return result;
        }

        static object CoerceList(Array items, Type type)
        {
            if (type.IsArray)
            {
                Type elem = type.GetElementType();
                Array result = Array.CreateInstance(elem, items.Length);
                for (int i = 0; i < items.Length; i++) result.SetValue(Coerce(items.GetValue(i), elem), i);
                return result;
            }
            Type itemType = typeof(object);
            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (enumerable != null) itemType = enumerable.GetGenericArguments()[0];
            if (type.IsInterface) type = typeof(List<>).MakeGenericType(itemType);
            object list = Activator.CreateInstance(type, true);
            MethodInfo add = type.GetMethod("Add", new[] { itemType });
            if (add == null) throw new ArgumentException("Cannot fill " + type + " from a JSON array");
            foreach (object item in items) add.Invoke(list, new[] { Coerce(item, itemType) });
            return list;
        }

        static object CoerceObject(Dictionary<string, object> dict, Type type)
        {
            object result = Activator.CreateInstance(type, true);
            Dictionary<string, MemberInfo> members = MembersOf(type);
            foreach (var kv in dict)
            {
                MemberInfo member;
                if (!members.TryGetValue(kv.Key, out member)) continue;
                var field = member as FieldInfo;
                if (field != null) field.SetValue(result, Coerce(kv.Value, field.FieldType));
                else
                {
                    var property = (PropertyInfo)member;
                    property.SetValue(result, Coerce(kv.Value, property.PropertyType), null);
                }
            }
            return result;
        }

        /// <summary>The public instance fields and writable properties that JSON keys fill, by name.</summary>
        static Dictionary<string, MemberInfo> MembersOf(Type type)
        {
            Dictionary<string, MemberInfo> members;
            lock (s_Members)
            {
                if (s_Members.TryGetValue(type, out members)) return members;
            }
            members = new Dictionary<string, MemberInfo>();
            // Keys match member names exactly as declared, whereas JsonFx 1.x also lets a JsonName
            // attribute give a member another key, which has no counterpart in this stub.
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetSetMethod() == null || p.GetIndexParameters().Length != 0 || p.IsDefined(typeof(JsonIgnoreAttribute), true)) continue;
                members[p.Name] = p;
            }
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(JsonIgnoreAttribute), true)) continue;
                members[f.Name] = f;
            }
            lock (s_Members)
            {
                s_Members[type] = members;
            }
            return members;
        }
        #endregion
    }
}
