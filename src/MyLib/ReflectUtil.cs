/*
 * Static reflection helpers that map database rows onto new objects, find methods, properties and
 * fields by name and visibility, read and write member values with type conversion, fetch
 * attributes, create instances and resolve type names. The Build methods match each column name to
 * a public property of T, and they convert a value whenever its runtime type differs from the
 * property type. SetPropertyValue uses GetNullableGenericType so that nullable properties accept
 * values of their underlying type. GetType and GetNullableGenericType share the same Nullable`1
 * name parsing, and GetType calls itself on the inner name. The lookup helpers return null when no
 * member matches, so the value getters return null and the property setters do nothing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace MyLib
{
    public class ReflectUtil
    {
        /// <summary>
        /// Calls MethodInfo.Invoke directly. For a static method the instance is ignored, and an
        /// exception thrown inside the invoked method arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        public static object InvokeMethod(object instance, MethodInfo methodInfo, params object[] parameters)
        {
            return methodInfo.Invoke(instance, parameters);
        }

        /// <summary>
        /// 把IDataReader或IDataRecord的数据行对象实现为类体的映射
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="dataRecord">数据行对象</param>
        /// <returns>返回映射类体</returns>
        public static T Build<T>(IDataRecord dataRecord)
        {
            // Each column is matched by its exact, case-sensitive name to a public property of T,
            // in column order. A column with no such property leaves a null slot in the array, and
            // the loop below skips that slot.
            PropertyInfo[] propertyInfos = new PropertyInfo[dataRecord.FieldCount];
            //获取属性
            for (int i = 0; i < dataRecord.FieldCount; i++)
            {
                propertyInfos[i] = typeof(T).GetProperty(dataRecord.GetName(i));
            }

            // When T is a class, it needs a public parameterless constructor, or this call throws
            // before any column is read.
            T model = (T)Activator.CreateInstance(typeof(T));

            //获取字段
            for (int i = 0; i < dataRecord.FieldCount; i++)
            {
                // Columns holding DBNull are skipped, so the property keeps whatever value the
                // constructor gave it.
                if (propertyInfos[i] != null && !dataRecord.IsDBNull(i))
                {
                    object value = dataRecord[i];

                    // Conversion runs only when the types differ exactly. For example, an Int16
                    // column value bound for an int property goes to
                    // ConvertUtil.ToDestinationType, while an Int32 value is assigned as it is.
                    if (propertyInfos[i].PropertyType != value.GetType())
                    {
                        value = ConvertUtil.ToDestinationType(propertyInfos[i].PropertyType, value);
                    }

                    // SetValue throws an ArgumentException if the matched property has no setter.
                    propertyInfos[i].SetValue(model, value, null);
                }
            }
            return model;
        }

        /// <summary>
        /// 把Table的数据行对象实现为类体的映射
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="columns">列集合</param>
        /// <param name="dataRow">数据行对象</param>
        /// <returns>返回映射类体</returns>
        public static T Build<T>(DataColumnCollection columns, DataRow dataRow)
        {
            // The indices here are shared with the loop below, which walks dataRow.Table.Columns.
            // So columns must list the same columns, in the same order, as the row's table.
            PropertyInfo[] propertyInfos = new PropertyInfo[columns.Count];
            //获取属性
            for (int i = 0; i < columns.Count; i++)
            {
                propertyInfos[i] = typeof(T).GetProperty(columns[i].ColumnName);
            }

            T model = (T)Activator.CreateInstance(typeof(T));

            //获取字段
            for (int i = 0; i < dataRow.Table.Columns.Count; i++)
            {
                // DBNull.Value is a single shared instance, so this reference comparison finds
                // every null cell and skips it.
                if (propertyInfos[i] != null && dataRow[i] != DBNull.Value)
                {
                    object value = dataRow[i];

                    //当 属性是 int，而DB类型是 Int16时，会出错，所以要改变类型。
                    if (propertyInfos[i].PropertyType != value.GetType())
                    {
                        value = ConvertUtil.ToDestinationType(propertyInfos[i].PropertyType, value);
                    }

                    propertyInfos[i].SetValue(model, value, null);
                }
            }
            return model;
        }

        /// <summary>
        /// 获得Public方法信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="methodName">方法名</param>
        /// <returns>返回方法信息</returns>
        public static MethodInfo GetPublicMethodInfo(Type type, string methodName)
        {
            // GetMethods returns public instance and static methods, including inherited ones. The
            // first method whose name matches is returned, so among overloads the choice depends
            // on the order reflection yields them. Null is returned when no method matches.
            MethodInfo[] methodInfos = type.GetMethods();

            foreach (MethodInfo methodInfo in methodInfos)
            {
                if (methodInfo.Name == methodName)
                {
                    return methodInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// 获得Public方法信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="methodName">方法名</param>
        /// <returns>返回方法信息</returns>
        public static MethodInfo GetPublicMethodInfo(Type type, string methodName, Type[] types)
        {
            // A null types array means no signature is known, so the search goes by name alone.
            // Otherwise the exact public signature is tried first, and the first method with that
            // name is the fallback.
            if (types == null)
            {
                return GetPublicMethodInfo(type, methodName);
            }
            else
            {
                MethodInfo info = type.GetMethod(methodName
                    , types);
                if (info == null)
                {
                    return GetPublicMethodInfo(type, methodName);
                }
                else
                {
                    return info;
                }
            }
        }

        public static MethodInfo GetPublicMethodInfo(Type type, string methodName, params object[] parameters)
        {
            MethodInfo methodInfo;

            try
            {
                // Throws when the name is overloaded, and then the values' types choose.
                methodInfo = type.GetMethod(methodName);
            }
            catch
            {
                // The runtime types of the argument values form the signature. A null argument
                // throws an ArgumentNullException, and a null parameters array falls back to a
                // search by name alone. A name that is not overloaded and is missing never reaches
                // this block: GetMethod returns null without throwing, and that null is returned.
                Type[] types = ReflectUtil.GetTypesOfParameters(parameters);
                methodInfo = ReflectUtil.GetPublicMethodInfo(type, methodName, types);
                if (methodInfo == null)
                {
                    // This is reached only when the signature lookup and the fallback by name both
                    // find nothing. The {1} placeholder inserts the method name.
                    throw new NullReferenceException(string.Format("Can not found the method {1} in type.", type, methodName));
                }
            }
            return methodInfo;
        }

        /// <summary>
        /// 获得Private方法信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="methodName">方法名</param>
        /// <returns>返回方法信息</returns>
        public static MethodInfo GetPrivateMethodInfo(Type type, string methodName)
        {
            // Only instance methods that are not public are searched. Static methods, and private
            // methods of base classes, are not found. An overloaded name throws an
            // AmbiguousMatchException.
            MethodInfo info = type.GetMethod(methodName
                , BindingFlags.Instance | BindingFlags.NonPublic);
            return info;
        }

        /// <summary>
        /// 获得Public属性信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>属性信息</returns>
        public static PropertyInfo GetPublicPropertyInfo(Type type, string propertyName)
        {
            // Only public instance properties are searched; a static property or a missing name
            // gives null.
            PropertyInfo info = type.GetProperty(propertyName
                , BindingFlags.Instance | BindingFlags.Public);
            return info;
        }

        /// <summary>
        /// 获得private属性信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>属性信息</returns>
        public static PropertyInfo GetPrivatePropertyInfo(Type type, string propertyName)
        {
            // Searches instance properties that are not public; inherited private ones are not
            // included, and no match gives null.
            PropertyInfo info = type.GetProperty(propertyName
                , BindingFlags.Instance | BindingFlags.NonPublic);
            return info;
        }

        /// <summary>
        /// 获得private字段信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="fieldName">字段名</param>
        /// <returns>属性信息</returns>
        public static FieldInfo GetPrivateFieldInfo(Type type, string fieldName)
        {
            // Searches instance fields that are not public; static fields and a base class's
            // private fields are not found.
            FieldInfo info = type.GetField(fieldName
                , BindingFlags.Instance | BindingFlags.NonPublic);
            return info;
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <typeparam name="T">自定义属性类型</typeparam>
        /// <param name="type">类型</param>
        /// <returns>返回某特性信息</returns>
        public static T GetAttribute<T>(System.Type type)
        {
            // Because inherit is false, only attributes declared directly on this type count. When
            // there are several, the first in the array is returned; when there are none,
            // default(T) is returned, which is null for a class.
            object[] customAttributes = type.GetCustomAttributes(typeof(T), false);
            if (customAttributes.Length > 0)
            {
                return (T)customAttributes[0];
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <typeparam name="T">自定义属性类型</typeparam>
        /// <param name="type">类型</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>返回某特性信息</returns>
        public static T GetAttribute<T>(System.Type type, string propertyName)
        {
            // propertyName must name a public instance property, because info is used on the next
            // line without a null check.
            PropertyInfo info = GetPublicPropertyInfo(type, propertyName);

            object[] customAttributes = info.GetCustomAttributes(typeof(T), false);
            if (customAttributes.Length > 0)
            {
                return (T)customAttributes[0];
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// 得到参数的类型
        /// </summary>
        /// <param name="parameters">参数数组</param>
        /// <returns>返回类型</returns>
        public static System.Type[] GetTypesOfParameters(object[] parameters)
        {
            // A null array gives null, which GetPublicMethodInfo treats as "no signature". Every
            // element must be non-null, because a null value has no runtime type. For example, (1,
            // "a") gives [Int32, String].
            if (parameters != null)
            {
                Type[] types = new Type[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i] != null)
                    {
                        types[i] = parameters[i].GetType();
                    }
                    else
                    {
                        //parameter can not be null
                        throw new ArgumentNullException(string.Format("{0} parameter can not be null!", i + 1));
                    }
                }
                return types;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获得public属性值
        /// </summary>
        /// <param name="instance">实例对象</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>返回属性值</returns>
        public static object GetPublicPropertyValue(object instance, string propertyName)
        {
            // instance must not be null. A property that is missing or not public gives null,
            // which looks the same as a property whose value is null.
            PropertyInfo propertyInfo = GetPublicPropertyInfo(instance.GetType(), propertyName);

            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(instance, null);
            }
            else
            {
                return null;
            }
        }

        public static void SetPublicPropertyValue(Object instance, string propertyName, object value)
        {
            // If the name matches no public instance property, nothing is set and no error is
            // raised.
            PropertyInfo propertyInfo = GetPublicPropertyInfo(instance.GetType(), propertyName);

            if (propertyInfo != null)
            {
                ReflectUtil.SetPropertyValue(instance, propertyInfo, value);
            }
        }

        public static void SetPropertyValue(Object instance, PropertyInfo propertyInfo, object value)
        {
            try
            {
                // Conversion is skipped when the value's runtime type equals the property type,
                // its direct base type, or the type underlying a Nullable property. For example,
                // an int assigned to an int? property passes straight through, while the string
                // "5" for an int or int? property becomes 5 through Convert.ChangeType. Any
                // failure is swallowed, including the NullReferenceException raised by a null
                // value, so the original value reaches SetValue.
                if (propertyInfo.PropertyType != value.GetType()
                    && propertyInfo.PropertyType != value.GetType().BaseType
                    && GetNullableGenericType(propertyInfo.PropertyType) != value.GetType()
                    )
                {
                    value = Convert.ChangeType(value, GetNullableGenericType(propertyInfo.PropertyType));
                }
            }
            catch { }

            propertyInfo.SetValue(instance, value, null);
        }

        /// <summary>
        /// 获得private属性值
        /// </summary>
        /// <param name="instance">实例对象</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>返回属性值</returns>
        public static object GetPrivatePropertyValue(object instance, string propertyName)
        {
            // Reads through the getter of an instance property that is not public; a missing
            // property gives null.
            PropertyInfo propertyInfo = GetPrivatePropertyInfo(instance.GetType(), propertyName);

            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(instance, null);
            }
            else
            {
                return null;
            }
        }

        public static void SetPrivatePropertyValue(Object instance, string propertyName, object value)
        {
            // If no instance property that is not public has this name, the call does nothing.
            // Otherwise it uses the same conversion rules as the public setter.
            PropertyInfo propertyInfo = GetPrivatePropertyInfo(instance.GetType(), propertyName);

            if (propertyInfo != null)
            {
                ReflectUtil.SetPropertyValue(instance, propertyInfo, value);
            }
        }

        /// <summary>
        /// 获得private字段值
        /// </summary>
        /// <param name="instance">实例对象</param>
        /// <param name="fieldName">字段名</param>
        /// <returns>返回字段值</returns>
        public static object GetPrivateFieldValue(object instance, string fieldName)
        {
            // A missing field gives null, the same result as a field whose value is null.
            FieldInfo fieldInfo = GetPrivateFieldInfo(instance.GetType(), fieldName);

            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(instance);
            }
            else
            {
                return null;
            }
        }

        public static void SetPrivateFieldValue(Object instance, string fieldName, object value)
        {
            // fieldName must name an instance field that is not public, because fieldInfo is used
            // below without a null check.
            FieldInfo fieldInfo = GetPrivateFieldInfo(instance.GetType(), fieldName);

            try
            {
                // Unlike SetPropertyValue, this does not unwrap Nullable. For an int? field, an
                // int value is sent to Convert.ChangeType with Nullable<int>, which throws. The
                // exception is swallowed, and the boxed int is then assigned as it is.
                if (fieldInfo.FieldType != value.GetType()
                    && fieldInfo.FieldType != value.GetType().BaseType)
                {
                    value = Convert.ChangeType(value, fieldInfo.FieldType);
                }
            }
            catch { }

            fieldInfo.SetValue(instance, value);
        }

        /// <summary>
        /// 创建类型的实例
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>返回类型的实例</returns>
        public static T CreateInstance<T>()
        {
            // T needs a parameterless constructor, unless it is a value type.
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// 创建类型的实例
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>返回类型的实例</returns>
        public static object CreateInstance(System.Type type)
        {
            // Looks the type up again by FullName in its own assembly and runs its public
            // parameterless constructor. If the name does not resolve in that assembly, the result
            // is null.
            return type.Assembly.CreateInstance(type.FullName);
        }

        /// <summary>
        /// 得到类型
        /// </summary>
        /// <param name="fullName">类型完全限定名</param>
        /// <returns>返回类型</returns>
        public static Type GetType(string fullName)
        {
            Type type = null;
            // Nullable names are unwrapped and resolved recursively. For example,
            // "System.Nullable`1[[System.Int32, mscorlib]]" loses its prefix, is trimmed of
            // brackets, and keeps only the text before the first comma, "System.Int32". That type
            // is then wrapped back into Nullable<>. If the inner name resolves to nothing,
            // MakeGenericType throws an ArgumentNullException.
            if (fullName.StartsWith("System.Nullable`1["))
            {
                var genericTypeFullName = fullName.Substring("System.Nullable`1[".Length).Trim(new char[] { '[', ']' });
                if (genericTypeFullName.Contains(","))
                {
                    genericTypeFullName = genericTypeFullName.Substring(0, genericTypeFullName.IndexOf(",")).Trim();
                }
                type = typeof(Nullable<>).MakeGenericType(GetType(genericTypeFullName));

                
            }
            if (type != null)
            {
                return type;
            }

            // try directly
            try
            {
                // Without an assembly-qualified name, Type.GetType searches only the calling
                // assembly and mscorlib. Any failure is swallowed so that the assembly scan below
                // still runs.
                type = System.Type.GetType(fullName);
            }
            catch { }


            // in all assemblies
            if (type == null)
            {
                try
                {
                    System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();


                    // Assemblies are scanned from last loaded to first, so when several define the
                    // same name, the one listed last wins. A type in an assembly that is not yet
                    // loaded stays null.
                    for (int i = assemblies.Length - 1; i >= 0; i--)
                    {
                        System.Reflection.Assembly assembly = assemblies[i];
                        try
                        {
                            type = assembly.GetType(fullName);
                        }
                        catch { }
                        if (type != null)
                        {
                            break;
                        }
                    }

                }
                catch { }
            }
            return type;
        }

        /// <summary>
        /// 得到可空类型的真正类型
        /// Get  Nullable<T> real type.
        /// 如：GetNullableGenericType(typeof(int?)) → int
        /// </summary>
        /// <param name="nullableType">Nullable<T>类型</param>
        /// <returns>T的真正类型</returns>
        public static Type GetNullableGenericType(Type nullableType)
        {
            Type type = null;

            string fullName = nullableType.FullName;
            // A Nullable FullName carries assembly-qualified arguments. For int?, the text is cut
            // to "System.Int32" and resolved to Int32.
            if (fullName.StartsWith("System.Nullable`1["))
            {
                var genericTypeFullName = fullName.Substring("System.Nullable`1[".Length).Trim(new char[] { '[', ']' });

                if (genericTypeFullName.Contains(","))
                {
                    genericTypeFullName = genericTypeFullName.Substring(0, genericTypeFullName.IndexOf(",")).Trim();
                    type = GetType(genericTypeFullName);
                }
            }

            // For any type that is not Nullable, the input type itself is returned, so callers can
            // pass any property type unchanged.
            if (type == null)
            {
                type = nullableType;
            }

            return type;
        }
    }
}
