using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SyreMex
{
    /// <summary>
    /// Deep copy by fields: arrays and objects are copied through all their fields (public and
    /// private, base classes included), so the copy shares no buffer with the original; strings
    /// and other immutable values are shared. An object met twice is copied once.
    /// </summary>
    public static class ReflectionCloner
    {
        public static T DeepFieldClone<T>(T original)
        {
            return (T)m_Clone(original, new Dictionary<object, object>(new ReferenceComparer()));
        }

        private static object m_Clone(object original, Dictionary<object, object> copies)
        {
            if (original == null) return null;
            Type type = original.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || typeof(Delegate).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type))
                return original;
            object copy;
            if (copies.TryGetValue(original, out copy)) return copy;
            if (type.IsArray)
            {
                Array array = (Array)original;
                Array arrayCopy = (Array)array.Clone();
                copies[original] = arrayCopy;
                Type element = type.GetElementType();
                if (!element.IsPrimitive && !element.IsEnum && element != typeof(string))
                {
                    // arrays of objects: one-dimensional ones only
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(m_Clone(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            copy = FormatterServices.GetUninitializedObject(type);
            copies[original] = copy;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, m_Clone(field.GetValue(original), copies));
                }
            }
            return copy;
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
