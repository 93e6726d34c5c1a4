// Stand-in for JsonFx 1.x's JsonWriter, JsonWriterSettings and JsonIgnoreAttribute (JsonFx.Json). The JSON
// text is written through Newtonsoft.Json's JsonTextWriter; what is written follows JsonFx 1.x: an object
// by its public fields and its public read/write properties (JsonIgnore skipped), dictionaries as objects,
// any other enumerable as an array, enums by name, floats and doubles in round-trip form (1f is written 1),
// dates as ISO-8601 UTC strings. More than 25 levels of nesting is taken for a cycle and refused.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Only PrettyPrint is modelled here, whereas JsonFx 1.x's settings also carry options such as
    /// MaxDepth, Tab and a type-hint name; this stub fixes the depth at 25 levels and the indent at
    /// one tab.
    /// </summary>
    public class JsonWriterSettings
    {
        /// <summary>Indented output, one member a line.</summary>
        public bool PrettyPrint { get; set; }
    }

    public class JsonWriter : IDisposable
    {
        const int MaxDepth = 25;
        static readonly Dictionary<Type, MemberInfo[]> s_Members = new Dictionary<Type, MemberInfo[]>();

        readonly TextWriter m_Output;
        readonly JsonWriterSettings m_Settings;

        /// <summary>Writes to a file (created or overwritten, UTF-8).</summary>
        public JsonWriter(string outputFileName, JsonWriterSettings settings)
            : this(new StreamWriter(outputFileName, false, new UTF8Encoding(false)), settings)
        {
        }

        /// <summary>
        /// This TextWriter constructor is private, so other code can only write to a file or call
        /// Serialize, whereas JsonFx 1.x also offers public constructors over a TextWriter or
        /// StringBuilder.
        /// </summary>
        JsonWriter(TextWriter output, JsonWriterSettings settings)
        {
            m_Output = output;
            m_Settings = settings ?? new JsonWriterSettings();
        }

        /// <summary>The JSON text of a value.</summary>
        public static string Serialize(object value)
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonWriter(text, null))
            {
                writer.Write(value);
            }
            return text.ToString();
        }

        public void Write(object value)
        {
            var json = new JsonTextWriter(m_Output);
            json.CloseOutput = false;
            if (m_Settings.PrettyPrint)
            {
                json.Formatting = Formatting.Indented;
                json.IndentChar = '\t';
                json.Indentation = 1;
            }
            WriteValue(json, value, 0);
            json.Flush();
        }

        public void Dispose()
        {
            m_Output.Dispose();
        }

        static void WriteValue(JsonTextWriter json, object value, int depth)
        {
            if (depth > MaxDepth) throw new InvalidOperationException("The maximum depth of " + MaxDepth + " was exceeded. Check for cycles in the object graph.");
            if (value == null)
            {
                json.WriteNull();
                return;
            }
            Type type = value.GetType();
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.String:
                case TypeCode.Char:
                    json.WriteValue(value.ToString());
                    return;
                case TypeCode.Boolean:
                    json.WriteValue((bool)value);
                    return;
                // Every integer here, and every decimal below, is written raw as a JSON number,
                // whereas JsonFx 1.x writes a long, ulong or decimal that a double cannot hold
                // exactly as a quoted string instead.
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    if (type.IsEnum) json.WriteValue(value.ToString());
                    else json.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                {
                    double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    if (double.IsNaN(d) || double.IsInfinity(d)) json.WriteNull();
                    else json.WriteRawValue(value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
                    return;
                }
                case TypeCode.Decimal:
                    json.WriteRawValue(((decimal)value).ToString(CultureInfo.InvariantCulture));
                    return;
                case TypeCode.DateTime:
                {
                    var date = (DateTime)value;
                    if (date.Kind == DateTimeKind.Local) date = date.ToUniversalTime();
                    json.WriteValue(date.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture));
                    return;
                }
            }

            var dict = value as IDictionary;
            if (dict != null)
            {
                json.WriteStartObject();
                foreach (DictionaryEntry e in dict)
                {
                    json.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    WriteValue(json, e.Value, depth + 1);
                }
                json.WriteEndObject();
                return;
            }

            var list = value as IEnumerable;
            if (list != null)
            {
                json.WriteStartArray();
                foreach (object item in list) WriteValue(json, item, depth + 1);
                json.WriteEndArray();
                return;
            }

            json.WriteStartObject();
            // Each member is written under its declared name, whereas JsonFx 1.x also honours a
            // JsonName attribute that renames it.
            foreach (MemberInfo member in MembersOf(type))
            {
                var field = member as FieldInfo;
                object memberValue = field != null ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value, null);
                json.WritePropertyName(member.Name);
                WriteValue(json, memberValue, depth + 1);
            }
            json.WriteEndObject();
        }

        /// <summary>Public read/write properties (read-only ones too for anonymous types), then public fields; JsonIgnore skipped.</summary>
        static MemberInfo[] MembersOf(Type type)
        {
            MemberInfo[] members;
            lock (s_Members)
            {
                if (s_Members.TryGetValue(type, out members)) return members;
            }
            bool anonymous = type.IsDefined(typeof(CompilerGeneratedAttribute), false) && type.Name.Contains("AnonymousType");
            var list = new List<MemberInfo>();
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetGetMethod() == null || (p.GetSetMethod() == null && !anonymous)) continue;
                if (p.GetIndexParameters().Length != 0 || p.IsDefined(typeof(JsonIgnoreAttribute), true)) continue;
                list.Add(p);
            }
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsDefined(typeof(JsonIgnoreAttribute), true)) continue;
                list.Add(f);
            }
            members = list.ToArray();
            lock (s_Members)
            {
                s_Members[type] = members;
            }
            return members;
        }
    }
}
