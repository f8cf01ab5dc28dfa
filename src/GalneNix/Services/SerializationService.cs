/*
 * Turns JSON into objects and back with Newtonsoft.Json, optionally through JsonPathConverter.
 * Every overload funnels into SerializeJsonString or ParseJsonString, and the boolean flag decides
 * whether a fresh JsonPathConverter is added to the settings. The async parse wraps the
 * synchronous parse in a task and turns any exception into default(T). The converter reads by
 * looking up each writable property's path with SelectToken, and writes by building one nested
 * JObject tree that is emitted at the end; no state is shared between calls.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalneNix.Services
{
    /// <summary>
    /// JSON via Newtonsoft. The custom converter maps dotted JsonProperty names to nested paths.
    /// </summary>
    public class SerializationService : ISerializationService
    {
        public Task<T> ParseJsonStringAsync<T>(string jsonString)
        {
            // Defaults to plain Newtonsoft mapping without the path converter.
            return ParseJsonStringAsync<T>(jsonString, false);
        }

        public Task<T> ParseJsonStringAsync<T>(string jsonString, bool useCustomConverter)
        {
            // The parse runs as a separate task, so the caller awaits it instead of blocking on
            // it.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return ParseJsonString<T>(jsonString, useCustomConverter);
                }
                catch (Exception e)
                {
                    // The raw JSON is attached to the logged error. Callers get default(T) instead
                    // of an exception.
                    Log.Exception(new Exception(jsonString, e));
                    // A failed parse and the JSON literal null both come back as null for
                    // reference types, so callers cannot tell them apart.
                    return default(T);
                }
            });
        }

        /// <summary>
        /// Runs synchronously despite the name.
        /// </summary>
        public string SerializeJsonStringAsync(object modelObject)
        {
            return SerializeJsonStringAsync(modelObject, false);
        }

        public string SerializeJsonStringAsync(object modelObject, bool useCustomConverter)
        {
            return SerializeJsonString(modelObject, useCustomConverter);
        }

        public string SerializeJsonString(object modelObject)
        {
            return SerializeJsonString(modelObject, false);
        }

        public string SerializeJsonString(object modelObject, bool useCustomConverter)
        {
            if (useCustomConverter)
            {
                // CanConvert accepts every type, so the root value itself goes through
                // JsonPathConverter.WriteJson.
                return JsonConvert.SerializeObject(modelObject, new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new JsonPathConverter() }
                });
            }
            // Without the converter, a dotted JsonProperty name is written as one literal key,
            // e.g. "data.items" stays a single property.
            return JsonConvert.SerializeObject(modelObject);
        }

        public T ParseJsonString<T>(string jsonString)
        {
            return ParseJsonString<T>(jsonString, false);
        }

        public T ParseJsonString<T>(string jsonString, bool useCustomConverter)
        {
            if (useCustomConverter)
            {
                // The root is handed to ReadJson, which loads it as a JObject, so the root JSON
                // has to be an object.
                return JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new JsonPathConverter() }
                });
            }
            return JsonConvert.DeserializeObject<T>(jsonString);
        }
    }

    /// <summary>
    /// Reads and writes properties at dotted paths such as "a.b" so nested JSON maps onto flat
    /// models.
    /// </summary>
    class JsonPathConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            // JObject.Load throws when the reader is not on an object; through
            // ParseJsonStringAsync that ends as default(T).
            JObject jo = JObject.Load(reader);
            if (jo != null)
            {
                // objectType needs a public parameterless constructor.
                object targetObj = Activator.CreateInstance(objectType);

                // Only properties with both a getter and a setter are filled, the same filter
                // WriteJson uses, so a round trip covers the same set.
                foreach (PropertyInfo prop in objectType.GetRuntimeProperties().Where(p => p.CanRead && p.CanWrite))
                {
                    JsonPropertyAttribute jsonPropertyAttribute = prop.GetCustomAttributes(true).OfType<JsonPropertyAttribute>().FirstOrDefault();
                    // Without the attribute the CLR property name is used as a one-segment path.
                    string jsonPath = jsonPropertyAttribute != null ? jsonPropertyAttribute.PropertyName : prop.Name;

                    // SelectToken follows the dots, e.g. "data.items" reads the items member
                    // inside data. A missing path or an explicit JSON null is skipped, so the
                    // property keeps whatever the constructor set.
                    JToken jtoken = jo.SelectToken(jsonPath);
                    if (jtoken != null && jtoken.Type != JTokenType.Null)
                    {
                        object value = null;
                        try
                        {
                            // Picks the generic, parameterless JToken ToObject method and
                            // makes it generic for the property type.
                            value =
                                typeof(JToken)
                                    .GetTypeInfo()
                                    .DeclaredMethods.Where(m => m.Name == "ToObject" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0)
                                    .FirstOrDefault()
                                    .MakeGenericMethod(prop.PropertyType)
                                    .Invoke(jtoken, null);

                            
                            // A property that fails to convert is logged and left at its default;
                            // the rest still load.
                            prop.SetValue(targetObj, value, null);
                        }
                        catch (Exception e)
                        {
                            Log.Exception(e);
                        }
                    }
                }

                // The object is returned even when no property matched, leaving every member at
                // its default.
                return targetObj;
            }
            return null;
        }


        /// <summary>
        /// Applies to any type, so attach it only where path mapping is wanted.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanWrite
    {
        get { return true; }
    }




    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
            // Properties are found on the runtime type of the value, not on the declared type.
            IEnumerable<PropertyInfo> properties = value.GetType().GetRuntimeProperties().Where(p => p.CanRead && p.CanWrite);

        // The whole tree is built first and written to the writer in one step at the end.
        JObject o = new JObject();


        foreach (PropertyInfo prop in properties)
        {

            JsonPropertyAttribute jsonPropertyAttribute = prop.GetCustomAttributes(true).OfType<JsonPropertyAttribute>().FirstOrDefault();
            // Only properties with a JsonProperty name are written. ReadJson falls back to the
            // property name.
            string jsonPath = jsonPropertyAttribute != null ? jsonPropertyAttribute.PropertyName : null;

                if (jsonPath != null)
            {       
        // Each segment but the last gets a nested object, e.g. "data.items" writes
        // {"data":{"items":...}}.
        string[] jsonPathSegments = jsonPath.Split('.');

        // section tracks the object that the next segment is added to, starting at the root.
        JObject section = o;
        for (int i = 0; i < jsonPathSegments.Length; i++)
        {
            // Only the last segment carries the property value; earlier segments just create or
            // reuse containers.
            if (i == jsonPathSegments.Length-1)
            {
                try
                {
                    var jsonPropertyValue = prop.GetValue(value);
                    // JObject.FromObject and JArray.FromObject use a default serializer, so nested
                    // values do not get path mapping of their own.
                    if (IsDictionary(jsonPropertyValue) || jsonPropertyValue is Models.BaseModel)
                    {
                        section[jsonPathSegments[i]] = JObject.FromObject(jsonPropertyValue);
                    }
                    else if(IsList(jsonPropertyValue) || jsonPropertyValue is Array || IsSet(jsonPropertyValue))
                    {
                        section[jsonPathSegments[i]] = JArray.FromObject(jsonPropertyValue);
                    }
                    else
                    {
                    // A null property is written as an explicit JSON null rather than being left
                    // out.
                    section[jsonPathSegments[i]] = jsonPropertyValue == null ? (JToken)new JValue(jsonPropertyValue) : JToken.FromObject(jsonPropertyValue);
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
                // Errors for a single property are logged and skipped so the rest is still
                // written.
                continue;
            }
            // An existing object is reused, so "a.b" and "a.c" both land inside one {"a":{...}}.
            if (section[jsonPathSegments[i]] == null)
                {
                section[jsonPathSegments[i]] = new JObject();
            }
            section = (JObject) section[jsonPathSegments[i]];
        }
            }
        }

            o.WriteTo(writer);       
    }

        public bool IsList (object o)
        {
            if (o == null) return false;
            // The generic definition has to accept List<>, which in effect matches only List<T>;
            // other list types fall through to the final JToken.FromObject branch.
            return o is IList &&
            o.GetType().GetTypeInfo().IsGenericType &&
            o.GetType().GetGenericTypeDefinition().GetTypeInfo().IsAssignableFrom(typeof(List<>).GetTypeInfo());
        }

        public bool IsSet (object o)
        {
            if (o == null) return false;
            // In effect true only for HashSet<T>, which is then written as an array.
            return o.GetType().GetTypeInfo().IsGenericType &&
            o.GetType().GetGenericTypeDefinition().GetTypeInfo().IsAssignableFrom(typeof(HashSet<>).GetTypeInfo());
        }

        public bool IsDictionary (object o)
        {
            if (o == null) return false;
            // In effect true only for Dictionary<TKey,TValue>, which is then written as a JSON
            // object.
            return o is IDictionary &&
            o.GetType().GetTypeInfo().IsGenericType &&
            o.GetType().GetGenericTypeDefinition().GetTypeInfo().IsAssignableFrom(typeof(Dictionary<,>).GetTypeInfo());
        }
    }
}
