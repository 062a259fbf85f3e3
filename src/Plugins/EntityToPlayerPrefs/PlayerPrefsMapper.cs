/*
 * Saves and loads the members of plain objects through Unity's PlayerPrefs by reflection, with one
 * key for each member marked with PlayerPrefsFieldAttribute, named from the type name, the
 * optional string id and the member name. Save writes each marked member through Write, which
 * picks a PlayerPrefs setter by the value's runtime type, and then writes the existence key. Load
 * reads each member whose key is present through Read, which picks a getter by the member's
 * declared type, so Write and Read must agree on how each type is stored. Exists checks only the
 * existence key, and Delete removes the member keys and then that key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Assets.Plugins.EntityToPlayerPrefs
{
    /// <summary>
    /// Keeps entities in PlayerPrefs, one key per member: "Type.Id.Member", or "Type.Member" for a
    /// type without an id. Saving also writes the key "Type.Id", which tells that the entity exists.
    /// A member never saved keeps the value the caller set before loading.
    /// </summary>
    public static class PlayerPrefsMapper
    {
        /// <summary>
        /// Only instance members are mapped, of any visibility; static members are never mapped.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static void Save(object entity)
        {
            foreach (var member in GetFields(entity.GetType()))
            {
                Write(GetKey(entity, member), GetValue(member, entity));
            }
            // Written after the members. For a type without an id member the id is null, so this
            // key is just the type name.
            PlayerPrefs.SetInt(GetEntityKey(entity.GetType(), GetId(entity)), 1);
        }

        public static void Save<T>(IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                Save(entity);
            }
        }

        public static void Load(object entity)
        {
            foreach (var member in GetFields(entity.GetType()))
            {
                var key = GetKey(entity, member);
                // Without this check, Read would return the getter's fallback and overwrite the
                // member.
                if (PlayerPrefs.HasKey(key))
                {
                    SetValue(member, entity, Read(key, GetMemberType(member)));
                }
            }
        }

        public static void Load<T>(IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                Load(entity);
            }
        }

        public static T Load<T>(string id) where T : new()
        {
            var entity = new T();
            // The id is set first because every key that Load builds includes it. T needs a string
            // member marked with PlayerPrefsEntityIdAttribute.
            SetValue(GetIdMember(typeof(T)), entity, id);
            Load(entity);
            return entity;
        }

        public static bool Exists<T>(string id)
        {
            return PlayerPrefs.HasKey(GetEntityKey(typeof(T), id));
        }

        public static void Delete(object entity)
        {
            Delete(entity.GetType(), GetId(entity));
        }

        public static void Delete<T>(string id)
        {
            Delete(typeof(T), id);
        }

        private static void Delete(Type type, string id)
        {
            foreach (var member in GetFields(type))
            {
                // Builds the same string as GetKey, so these are the keys Save writes for the
                // members that are marked now.
                PlayerPrefs.DeleteKey(GetEntityKey(type, id) + "." + member.Name);
            }
            PlayerPrefs.DeleteKey(GetEntityKey(type, id));
        }

        private static IEnumerable<MemberInfo> GetFields(Type type)
        {
            return type.GetMembers(Members).Where(a => a.IsDefined(typeof(PlayerPrefsFieldAttribute), true));
        }

        private static MemberInfo GetIdMember(Type type)
        {
            // Returns null when no member carries the attribute. SingleOrDefault throws if more
            // than one does.
            return type.GetMembers(Members).SingleOrDefault(a => a.IsDefined(typeof(PlayerPrefsEntityIdAttribute), true));
        }

        private static string GetId(object entity)
        {
            var idMember = GetIdMember(entity.GetType());
            // The cast requires the id member to be a string.
            return idMember == null ? null : (string)GetValue(idMember, entity);
        }

        private static string GetEntityKey(Type type, string id)
        {
            return id == null ? type.Name : type.Name + "." + id;
        }

        private static string GetKey(object entity, MemberInfo member)
        {
            return GetEntityKey(entity.GetType(), GetId(entity)) + "." + member.Name;
        }

        private static Type GetMemberType(MemberInfo member)
        {
            // AttributeUsage allows the attributes only on fields and properties, so any member
            // that is not a field is a property.
            return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static object GetValue(MemberInfo member, object entity)
        {
            return member is FieldInfo field ? field.GetValue(entity) : ((PropertyInfo)member).GetValue(entity);
        }

        private static void SetValue(MemberInfo member, object entity, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(entity, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(entity, value);
            }
        }

        private static void Write(string key, object value)
        {
            // Case order matters: bool and enums are tested before the default. A boxed enum has
            // its enum type, so it never matches the int case. Any other type must be a string, or
            // the cast fails.
            switch (value)
            {
                case bool flag:
                    PlayerPrefs.SetInt(key, flag ? 1 : 0);
                    break;
                case int number:
                    PlayerPrefs.SetInt(key, number);
                    break;
                case float number:
                    PlayerPrefs.SetFloat(key, number);
                    break;
                case Enum enumValue:
                    PlayerPrefs.SetInt(key, Convert.ToInt32(enumValue));
                    break;
                case DateTime date:
                    // ToBinary packs the ticks and the Kind into one long. Writing it with the
                    // invariant culture matches the long.Parse in Read.
                    PlayerPrefs.SetString(key, date.ToBinary().ToString(CultureInfo.InvariantCulture));
                    break;
                default:
                    PlayerPrefs.SetString(key, (string)value);
                    break;
            }
        }

        private static object Read(string key, Type type)
        {
            // Chooses by the declared type because there is no value to inspect yet. A bool is
            // stored as 1 or 0, and any nonzero int reads back as true.
            if (type == typeof(bool)) return PlayerPrefs.GetInt(key) != 0;
            if (type == typeof(int)) return PlayerPrefs.GetInt(key);
            if (type == typeof(float)) return PlayerPrefs.GetFloat(key);
            if (type.IsEnum) return Enum.ToObject(type, PlayerPrefs.GetInt(key));
            if (type == typeof(DateTime)) return DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture));
            return PlayerPrefs.GetString(key);
        }
    }
}
