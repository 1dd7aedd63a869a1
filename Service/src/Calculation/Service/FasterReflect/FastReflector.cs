using System;
using System.Collections.Generic;
using System.Reflection;

namespace Calculation.Service.FasterReflect
{
    /// <summary>
    /// Вызов методов скрипта по имени; найденные методы запоминаются
    /// </summary>
    public class FastReflector
    {
        private readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public object ScriptObject { get; set; }

        public string ScriptName { get; set; }

        /// <summary>
        /// The first method with the name and, when count is not negative, that many parameters.
        /// </summary>
        private MethodInfo GetMethod(string name, int count)
        {
            MethodInfo method;
            string key = name + "/" + count;
            if (!methods.TryGetValue(key, out method))
            {
                foreach (MethodInfo item in ScriptObject.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy))
                {
                    if (item.Name == name && (count < 0 || item.GetParameters().Length == count))
                    {
                        method = item;
                        break;
                    }
                }
                methods[key] = method;
            }
            return method;
        }

        public bool HasMethod(string name)
        {
            return GetMethod(name, -1) != null;
        }

        public object ExecuteMethod(string name, object[] parameters)
        {
            MethodInfo method = GetMethod(name, parameters == null ? 0 : parameters.Length);
            if (method == null)
                throw new Exception(string.Format("Метод {0} в скрипте {1} не найден", name, ScriptName));
            return method.Invoke(method.IsStatic ? null : ScriptObject, parameters);
        }
    }
}
