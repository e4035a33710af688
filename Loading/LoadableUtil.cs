using System.Collections.Generic;
using System;
using System.Reflection;
using Util;
using System.Diagnostics;


namespace Loading
{
    /// <summary>
    /// Helper functions for the Loadable System.
    /// Here, we don't have polymorphic member functions, so everything must go here.
    /// </summary>
    public static class LoadableUtil
    {
        //
        // Loadable JSON keywords
        //
        public const string NAME_KEY = "N";
        /// <summary>
        /// Single-letter JSON keys; changing any of them makes existing data files unreadable.
        /// </summary>
        public const string PARAM_KEY = "P";
        public const string DEFAULT_KEY = "D";
        public const string TYPE_KEY = "T";
        public const string FOLDOUT_KEY = "F";
        public const string LOADABLE_KEY = "L";
        public const string VALUE_KEY = "V";
        public const string CLASS_KEY = "C";
        public const string EXISTED_KEY = "E";
        

        //
        // performance enhanced speed up functions that cache static Loadable values
        // 
        
        /// this is a hack because the editor mutates these variables, and there's no way other way to get access
        ///   to our objects defined in the editor itself for our static variables in the class, which means necessarily
        ///   that some updating will happen for static variables more times than we want
        private static readonly Dictionary<System.Type, List<Loadable>> LoadablesCache = new Dictionary<System.Type, List<Loadable>>();
        /// <summary>
        /// Caches are never cleared, so values read by reflection stay fixed for the life of the
        /// process.
        /// </summary>
        private static readonly Dictionary<System.Type, List<Loadable>> LoadableParamsCache = new Dictionary<System.Type, List<Loadable>>();
        private static readonly Dictionary<System.Type, LoadBehavior> LoadBehaviorCache = new Dictionary<System.Type, LoadBehavior>();
        private static readonly Dictionary<System.Type, int> LoadPriorityCache = new Dictionary<System.Type, int>();

        /// <summary>
        /// Above zero while a cache is being filled, so code reached through those calls can tell
        /// it is running during cache building.
        /// </summary>
        internal static int GettingCachedCount = 0;
        public static bool IsGettingCachedParams { get { return GettingCachedCount > 0; } }


        //
        // AssetPath functions
        //
        // to avoid referencing the Editor directory, we do this mess involving strings,
        //   unless there's some better way of doing this, it's freaking ugly
        public static string GetDefaultAssetPath<T>()
            where T : LoadableDataObject
        {
            // Paths are built from the bare type name, so two types with the same name in
            // different namespaces share one file.
            return "Assets/Resources/Data/" + typeof(T).Name + ".asset";
        }
        public static string GetDefaultAssetPath(this Type objType)
        {
            Debug.Assert(typeof(LoadableDataObject).IsAssignableFrom(objType),
                "Only LoadableObjects should use this to create an Asset Path");
            return "Assets/Resources/Data/" + objType.Name + ".asset";
        }
        public static string GetDefaultJsonPath(this Type objType)
        {
            Debug.Assert(typeof(LoadableDataObject).IsAssignableFrom(objType),
                "Only LoadableObjects should use this to create an Asset Path");
            // Example: a type named Foo maps to "Assets/Resources/Data/FooJson.txt".
            return "Assets/Resources/Data/" + objType.Name + "Json.txt";
        }


        //
        // Loadable list functions
        //
        public static List<Loadable> GetLoadables(this Type objType)
        {
            // this function always starts out as a static function defined in the class
            // we use GetAnyMethod() to force the reflection system to find this static function defined in the object
            return ReflectionUtil.GetAnyMethod(objType, "GetLoadables").Invoke(null, new object[0]) as List<Loadable>;
        }

        public static List<Loadable> GetCachedLoadables(this Type objType)
        {
            List<Loadable> loadables;
            if (LoadablesCache.ContainsKey(objType))
                loadables = LoadablesCache[objType];
            else
            {
                GettingCachedCount++;
                loadables = GetLoadables(objType);
                LoadablesCache.Add(objType, loadables);
                GettingCachedCount--;
            }
            // Returns a copy so callers can change the list without changing the cache; the
            // Loadable objects inside are still shared.
            return new List<Loadable>(loadables);
        }

        public static List<Loadable> GetLoadableParams(this Type objType)
        {
            Debug.Assert(IsLoadableObject(objType),
                "Only LoadableObjects should be used to call GetLoadableParams on");
            return ReflectionUtil.GetAnyMethod(objType, "GetLoadableParams").Invoke(null, new object[0]) as List<Loadable>;
        }

        public static List<Loadable> GetCachedLoadableParams(this Type objType)
        {
            List<Loadable> loadables;
            if (LoadableParamsCache.ContainsKey(objType))
                loadables = LoadableParamsCache[objType];
            else
            {
                GettingCachedCount++;
                loadables = GetLoadableParams(objType);
                LoadableParamsCache.Add(objType, loadables);
                GettingCachedCount--;
            }
            // Returns a copy of the cached list, as GetCachedLoadables does.
            return new List<Loadable>(loadables);
        }

        //
        // callback callbacks
        //
        public static Action<object, ValueType> SetVarByNameCallback<TargetType, ValueType>(string varName)
        {
            // Binds varName as the last argument, so the returned callback only needs the target
            // and the value.
            return FunctionUtil.BindLast<object, ValueType, string>(ReflectionUtil.SetVarByName<TargetType, ValueType>, varName);
        }


        //
        // helper functions for loading LoadableObjects
        //
        /// <summary>
        /// Helper function for determining if a class should be processed as a LoadableDataObject upon init
        /// </summary>
        public static bool IsLoadableDataObject(this Type type)
        {
            // determine if we should init this type as a LoadableDataObject
            return typeof(LoadableDataObject).IsAssignableFrom(type) &&
                   ReflectionUtil.GetAnyMethod(type, "GetLoadables") != null;
        }

        /// <summary>
        /// Helper for get the load behavior from any type
        ///   we declare in static function 
        /// </summary>
        public static LoadBehavior GetLoadBehavior(this Type type)
        {
            LoadBehavior result;
            if (LoadBehaviorCache.ContainsKey(type))
                result = LoadBehaviorCache[type];
            else
            {
                // A type with no static GetLoadBehavior defaults to NORMAL, and that default is
                // cached too.
                MethodInfo loadBehaviorInfo = ReflectionUtil.GetAnyMethod(type, "GetLoadBehavior");
                if (loadBehaviorInfo == null)
                    result = LoadBehavior.NORMAL;
                else
                    result = loadBehaviorInfo.Invoke(null, null) as LoadBehavior;
                LoadBehaviorCache[type] = result;
            }
            return result;
        }
        
        /// <summary>
        /// Helper for get the load priority, where higher priorities are loaded first
        /// </summary>
        public static int GetLoadPriority(this Type type)
        {
            // A type with no GetLoadPriority gets 0, and that is cached too.
            int result = 0;
            if (LoadPriorityCache.ContainsKey(type))
                result = LoadPriorityCache[type];
            else
            {
                MethodInfo loadPriorityInfo = ReflectionUtil.GetAnyMethod(type, "GetLoadPriority");
                if (loadPriorityInfo != null)
                    result = (int) loadPriorityInfo.Invoke(null, null);
                LoadPriorityCache[type] = result;
            }
            return result;
        }

        public static bool IsLoadableObject(this Type type)
        {
            return ReflectionUtil.GetAnyMethod(type, "GetLoadableParams") != null;
        }

        /// <summary>
        /// Searches subclasses recursively, one level at a time, until it finds a loadable object.
        /// </summary>
        public static bool IsLoadableSubclassedObject(this Type type)
        {
            List<Type> subClasses = ReflectionUtil.GetSubclasses(type);
            foreach (Type subClass in subClasses)
                if (IsLoadableObject(subClass) || IsLoadableSubclassedObject(subClass))
                    return true;
            return false;
        }
        
        /// <summary>
        /// Helper for comparing different LoadableDataObjects, first by their LoadBehavior, and then by their LoadPriority
        ///   then by their TypeName
        /// </summary>
        public static int CompareLoadableDataObject(Type lhs, Type rhs)
        {
            LoadBehavior lhsBehavior = lhs.GetLoadBehavior();
            LoadBehavior rhsBehavior = rhs.GetLoadBehavior();
            if (lhsBehavior == rhsBehavior)
            {
                int lhsPriority = lhs.GetLoadPriority();
                int rhsPriority = rhs.GetLoadPriority();
                if (lhsPriority == rhsPriority)
                    return lhs.Name.CompareTo(rhs.Name);
                // Negated so that higher priorities sort first; for example, priorities 5 and 2
                // give -1, so 5 comes first.
                return -lhsPriority.CompareTo(rhsPriority);
            }
            // Behavior order follows val_, presumably the order the values are declared in
            // CustomEnum, so LOAD_IN_EDITOR comes before NORMAL, which comes before
            // LOAD_IN_BACKGROUND.
            return lhsBehavior.val_.CompareTo(rhsBehavior.val_);
        }
    }
}
