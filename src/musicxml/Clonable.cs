using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace WelteRix.musicxml
{
    public interface Clonable
    {
        object Clone();
    }

    /// <summary>
    /// Named by a using static line only; the score header members live on scorepartwise.
    /// </summary>
    public static class scoreheaderGroup
    {
    }

    /// <summary>
    /// Helpers shared by the MusicXML model classes.
    /// </summary>
    internal static class ModelHelper
    {
        private static MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Copies an object with everything it holds (arrays, lists, model objects), so that
        /// editing the copy never changes the original. An object met twice (such as the linked
        /// tuplets) is copied once. Elements kept as read (XmlNode) are shared.
        /// </summary>
        public static object deepCopy(object obj)
        {
            return copy(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object copy(object obj, Dictionary<object, object> copied)
        {
            if (obj == null || obj is string || obj is XmlNode || obj.GetType().IsValueType)
            {
                return obj;
            }
            object result;
            if (copied.TryGetValue(obj, out result))
            {
                return result;
            }
            Type type = obj.GetType();
            if (type.IsArray)
            {
                Array array = (Array)((Array)obj).Clone();
                copied[obj] = array;
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(copy(array.GetValue(i), copied), i);
                }
                return array;
            }
            if (obj is IList)
            {
                IList list = (IList)Activator.CreateInstance(type);
                copied[obj] = list;
                foreach (object item in (IList)obj)
                {
                    list.Add(copy(item, copied));
                }
                return list;
            }
            result = memberwiseClone.Invoke(obj, null);
            copied[obj] = result;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(result, copy(field.GetValue(obj), copied));
                }
            }
            return result;
        }

        /// <summary>
        /// The number of a MusicXML number or staff text ("2", "1, 2" gives 1); 1 when not given.
        /// </summary>
        public static int toInt(string number)
        {
            int value = 0;
            int i = 0;
            if (number != null)
            {
                number = number.Trim();
                while (i < number.Length && char.IsDigit(number[i]))
                {
                    value = value * 10 + (number[i] - '0');
                    i++;
                }
            }
            return i > 0 ? value : 1;
        }
    }
}
