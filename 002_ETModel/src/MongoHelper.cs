using System;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization.Serializers;

namespace ETModel
{
    /// <summary>
    /// Saved data and copies go through MongoDB.Bson: ToJson / FromJson for text (what
    /// LocalSaveComponent keeps in PlayerPrefs), Clone through binary BSON. Classes use the
    /// driver's class maps (public fields and read-write properties; an Id property is written
    /// "_id"); structs, which those maps can write but not read back, use StructSerializer
    /// below, built on the same member maps. Unknown elements in stored text are ignored, so data
    /// saved before a field was removed still loads.
    /// </summary>
    public static class MongoHelper
    {
        static MongoHelper()
        {
            ConventionPack pack = new ConventionPack { new IgnoreExtraElementsConvention(true) };
            ConventionRegistry.Register("ETModel", pack, type => !IsFrameworkType(type));
            BsonSerializer.RegisterSerializationProvider(new StructSerializationProvider());
        }

        public static string ToJson<T>(T obj)
        {
            return obj.ToJson<T>();
        }

        public static T FromJson<T>(string json)
        {
            return BsonSerializer.Deserialize<T>(json);
        }

        public static byte[] ToBson<T>(T obj)
        {
            return obj.ToBson<T>();
        }

        public static T FromBson<T>(byte[] bytes)
        {
            return BsonSerializer.Deserialize<T>(bytes);
        }

        /// <summary>
        /// A deep copy through BSON: fields that the copy would not write (private fields with no
        /// property) keep their default.
        /// </summary>
        public static T Clone<T>(T obj)
        {
            if (obj == null)
            {
                return default;
            }
            return FromBson<T>(ToBson(obj));
        }

        private static bool IsFrameworkType(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.") || ns.StartsWith("MongoDB.");
        }

        private sealed class StructSerializationProvider : IBsonSerializationProvider
        {
            public IBsonSerializer GetSerializer(Type type)
            {
                if (!type.IsValueType || type.IsPrimitive || type.IsEnum || type.IsGenericTypeDefinition
                    || type.ContainsGenericParameters || Nullable.GetUnderlyingType(type) != null || IsFrameworkType(type))
                {
                    return null;
                }
                return (IBsonSerializer)Activator.CreateInstance(typeof(StructSerializer<>).MakeGenericType(type));
            }
        }

        /// <summary>
        /// A struct as a document of its mapped members; reading fills a boxed default value
        /// through reflection, so the struct needs no constructor.
        /// </summary>
        private sealed class StructSerializer<T> : SerializerBase<T> where T : struct
        {
            private readonly BsonClassMap classMap = BsonClassMap.LookupClassMap(typeof(T));

            public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value)
            {
                object boxed = value;
                IBsonWriter writer = context.Writer;
                writer.WriteStartDocument();
                foreach (BsonMemberMap memberMap in this.classMap.AllMemberMaps)
                {
                    object memberValue = memberMap.Getter(boxed);
                    if (!memberMap.ShouldSerialize(boxed, memberValue))
                    {
                        continue;
                    }
                    writer.WriteName(memberMap.ElementName);
                    memberMap.GetSerializer().Serialize(context, memberValue);
                }
                writer.WriteEndDocument();
            }

            public override T Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
            {
                object boxed = default(T);
                IBsonReader reader = context.Reader;
                reader.ReadStartDocument();
                while (reader.ReadBsonType() != BsonType.EndOfDocument)
                {
                    string name = reader.ReadName();
                    BsonMemberMap memberMap = this.classMap.GetMemberMapForElement(name);
                    if (memberMap == null)
                    {
                        reader.SkipValue();
                        continue;
                    }
                    object memberValue = memberMap.GetSerializer().Deserialize(context);
                    switch (memberMap.MemberInfo)
                    {
                        case FieldInfo field:
                            field.SetValue(boxed, memberValue);
                            break;
                        case PropertyInfo property:
                            property.SetValue(boxed, memberValue);
                            break;
                    }
                }
                reader.ReadEndDocument();
                return (T)boxed;
            }
        }
    }
}
