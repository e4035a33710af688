/*
 * Scans every type in every loaded assembly to find subclasses, implementers or a type by full
 * name. Each answer is memoized in a static dictionary keyed by the query, so later calls skip the
 * scan but do not see assemblies loaded afterwards. Methods are looked up by name and parameter
 * types through a three-level cache of holder type, name and type list. The Invoke overloads pack
 * loose arguments into the array that MethodInfo.Invoke takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Util
{

public static class ReflectionUtil
{
	// For subclasses
	static readonly Dictionary<Type, List<Type>> SubclassCache = new Dictionary<Type, List<Type>>();

    public static List<Type> GetSubclasses(this Type type)
    {
        if (SubclassCache.ContainsKey(type))
        {
            // Hands back a copy, so a caller that edits the returned list cannot change the cached
            // one.
            return new List<Type>(SubclassCache[type]);
        }
        
        List<Type> theSubclasses;
        if (type.IsInterface)
        {
            // For an interface, every assignable type other than the interface itself counts,
            // including derived interfaces and abstract classes.
            theSubclasses = new List<Type>(
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from aType in assembly.GetTypes()
                where (aType != type && type.IsAssignableFrom(aType))
                select aType);
        }
        else
        {
            // IsSubclassOf walks the whole base chain, so grandchildren are included and the type
            // itself is not.
            theSubclasses = new List<Type>(
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from aType in assembly.GetTypes()
                where aType.IsSubclassOf(type)
                select aType);
        }
		// Stores its own copy for the same reason the cache-hit path copies.
		SubclassCache[type] = new List<Type>(theSubclasses);
        return theSubclasses;
    }

	// For direct (i.e., one hop) subclasses
	static readonly Dictionary<Type, List<Type>> DirectSubclassCache = new Dictionary<Type, List<Type>>();

    public static List<Type> GetDirectSubclasses(this Type type)
    {
        if (DirectSubclassCache.ContainsKey(type))
        {
            return new List<Type>(DirectSubclassCache[type]);
        }

        List<Type> theSubclasses;
        if (type.IsInterface)
        {
            // A type counts as direct when it is assignable to the interface but its base class is
            // not. An interface has a null BaseType, and IsAssignableFrom(null) is false, so every
            // interface extending this one passes.
            theSubclasses = new List<Type>(
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from aType in assembly.GetTypes()
				where ((aType != type) && type.IsAssignableFrom(aType) && !type.IsAssignableFrom(aType.BaseType))
                select aType);
        }
        else
        {
            // Exact match on the immediate base, so grandchildren are excluded.
            theSubclasses = new List<Type>(
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from aType in assembly.GetTypes()
                where aType.BaseType == type
                select aType);
        }
        DirectSubclassCache[type] = new List<Type>(theSubclasses);
        return theSubclasses;
    }

	// For GetTypeFromFullName
	static readonly Dictionary<string, Type> FullNameToClass = new Dictionary<string, Type>();

	public static Type GetTypeFromFullName(string name)
	{
        if (FullNameToClass.ContainsKey(name))
        {
            return FullNameToClass[name];
        }

        List<Type> theClasses = new List<Type>(
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from aType in assembly.GetTypes()
                where aType.FullName == name
                select aType);

        // If several assemblies define the same full name, the first one enumerated is returned
        // and cached. A miss is not cached, so an unknown name rescans all assemblies on each
        // call.
        if (theClasses.Count >= 1)
        {
            FullNameToClass[name] = theClasses[0];
		    return theClasses[0];
        }
        else
        {
            return null;
        }
	}

	/// <summary>
	/// The field is looked up on TargetType, not on target's runtime type, so a field declared only
	/// on a subclass is not found. An unknown name does nothing.
	/// </summary>
	public static void SetVarByName<TargetType, ValueType>(object target, ValueType value, string varName)
    {
        Type type = typeof (TargetType);
        FieldInfo theField = type.GetField(varName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        if (theField != null)
        {
            theField.SetValue(target, value);
        }
    }

	/**
	 * Retrieves a method through reflection, but saves it in a little
	 * cache for the next time it has to get called.
	 */
    static readonly Dictionary<Type, Dictionary<string, Dictionary<string, MethodInfo>>> MethodCache = 
		new Dictionary<Type, Dictionary<string, Dictionary<string, MethodInfo>>>();
	/// <summary>
	/// Key used when no parameter types are given, kept apart from the comma-joined keys built from
	/// type names.
	/// </summary>
	static readonly string NO_METHODS_KEY = "~";

    public static MethodInfo GetAnyMethod(
			this Type methodHolder, string methodName, params Type[] methodTypes)
	{
		// Check the cache
		if (!MethodCache.ContainsKey(methodHolder))
		{
			MethodCache[methodHolder] = new Dictionary<string, Dictionary<string, MethodInfo>>(); 
		}
		Dictionary<string, Dictionary<string, MethodInfo>> methodHolderCache = MethodCache[methodHolder];

		if (!methodHolderCache.ContainsKey(methodName))
		{
			methodHolderCache[methodName] = new Dictionary<string, MethodInfo>();
		}
		Dictionary<string, MethodInfo> methodCache = methodHolderCache[methodName];

		string methodTypesKey = GetAnyMethodTypesKey(methodTypes);
		// A null lookup result is cached too, so a missing method is not searched for again.
		if (!methodCache.ContainsKey(methodTypesKey))
		{
			if (methodTypes.Length > 0)
			{
				methodCache[methodTypesKey] = methodHolder.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy, null, methodTypes, null);
			}
			else
			{
				// Looking up by name alone throws AmbiguousMatchException when the name is
				// overloaded, so callers must pass types for overloaded methods.
				methodCache[methodTypesKey] = methodHolder.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
			}
		}

		return methodCache[methodTypesKey];
	}

	private static string GetAnyMethodTypesKey(Type[] methodTypes)
	{
		if (methodTypes.Length == 0)
		{
			return NO_METHODS_KEY;
		}

		// For example, (int, string) gives "System.Int32,System.String".
		string result = methodTypes[0].FullName;
		for (int i = 1, n = methodTypes.Length; i < n; ++i)
		{
			result += "," + methodTypes[i].FullName;
		}
		return result;
	}


	// Sweet, wrapper Invoke for cached-MethodInfo.Invoke
	public static object Invoke(this MethodInfo info, object obj, params object[] parameters)
    {
        // parameters is object[], so this call binds to MethodInfo's own instance Invoke rather
        // than recursing into this extension.
        return info.Invoke(obj, parameters);
    }
	public static object Invoke(this MethodInfo info, object obj)
    {
        return info.Invoke(obj, null);
    }
    public static object Invoke(this MethodInfo info, object obj, object param1)
    {
        // Because param1 is typed object, new[] builds an object[], which matches the instance
        // Invoke signature.
        return info.Invoke(obj, new[] {param1});
    }
    public static object Invoke(this MethodInfo info, object obj, object param1, object param2)
    {
        return info.Invoke(obj, new[] {param1, param2});
    }
    public static object Invoke(this MethodInfo info, object obj, object param1, object param2, object param3)
    {
        return info.Invoke(obj, new[] {param1, param2, param3});
    }
    public static object Invoke(this MethodInfo info, object obj, object param1, object param2, object param3, object param4)
    {
        return info.Invoke(obj, new[] {param1, param2, param3, param4});
    }
    public static object Invoke(this MethodInfo info, object obj, object param1, object param2, object param3, object param4, object param5)
    {
        return info.Invoke(obj, new[] {param1, param2, param3, param4, param5});
    }


	/**
	 * Generic constructor
	 */
	public static T CreateDefault<T>()
	{
		// NonPublic lets a type with a private parameterless constructor still be built.
		ConstructorInfo tConstructor = typeof(T).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic |
		                                                         BindingFlags.Instance, null, new Type[0], null);
		// A struct with no declared parameterless constructor starts from its default value; a
		// class without one throws NullReferenceException, since tConstructor is then null.
		return tConstructor == null && typeof(T).IsValueType ? default(T) : (T) tConstructor.Invoke(null);
	}
}

}
