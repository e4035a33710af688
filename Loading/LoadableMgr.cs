using System.Collections.Generic;
using System;
using UnityEngine;
using Util;
using UnityEngine.Analytics;


namespace Loading
{
    /// <summary>
    /// Singleton that loads every direct subclass of LoadableDataObject, either all at once, one
    /// step per yield, or in time-boxed background slices driven by updateLoading.
    /// </summary>
    public class LoadableMgr
    {
        /// <summary>
        /// Only instance; the private constructor below keeps all loading state in this one object.
        /// </summary>
        public static readonly LoadableMgr Instance = new LoadableMgr();
        /// <summary>
        /// Types held back for background loading, in sorted order; updateLoading takes them from
        /// the front, one at a time.
        /// </summary>
        List<Type> backgroundTypes_ = new List<Type>();
        /// <summary>
        /// Enumerator of the type currently being loaded in the background, or null between types.
        /// </summary>
        IEnumerator<VoidType> backgroundLoading_ = null;
        private int iterations_ = 0;
        private float bgLoadingTime_ = 0f;
        private int updateCalls_ = 0;

        private LoadableMgr() { }
        
        /// <summary>
        /// call this on the main thread
        /// this one is old and slow (executes in 1 threadUpdate call, normally)
        /// </summary>
        public void init(bool allowBgLoading)
        {
            List<Type> objTypes = ReflectionUtil.GetDirectSubclasses(typeof(LoadableDataObject));
            // The sort puts types in LoadBehavior order, then by higher priority, then by name, so
            // earlier types are loaded before the later types that may look them up.
            objTypes.Sort(LoadableUtil.CompareLoadableDataObject);
            foreach (Type objType in objTypes)
            {
                // Background types are only queued here; nothing loads them until updateLoading is
                // called.
                if (allowBgLoading && LoadableUtil.GetLoadBehavior(objType) == LoadBehavior.LOAD_IN_BACKGROUND)
                {
                    backgroundTypes_.Add(objType);
                    continue;
                }
                
                // prepare the JSON input
                string assetPath = LoadableUtil.GetDefaultJsonPath(objType);
                /// NOTE: we use this LoadTextAsset function instead of the standard Unity one, because this one works
                ///   in the init stage, while the Unity one does not, since it needs to have the editor defined to run
                /// NOTE: this only matters when running a version of the game where we load from the engine, not the app
                TextAsset textAsset = EditorUtilWrapper.LoadNecessaryTextAsset(assetPath);
                string json = textAsset.text;
                JsonNode rootJsonNode = Json.Parse(json);

                // load the LoadableObject from the Json Node
                LoadableData objData = LoadableData.FromJson(rootJsonNode, false);
                // Type info must be set before updateLoadables and loadValues, which run in that
                // order.
                objData.setLoadableTypeInfo(objType);
                // this is the part where we actually create the objects
                // where we must be able to load a LoadableObject from the LoadableList
                objData.updateLoadables();
                objData.loadValues();
            }
            
            // DEBUG: print out performance, json still loads like crap
            List<string> timeStrings = TimeProfiler.Instance.ToStrings();
            foreach (string s in timeStrings)
                DebugConsole.Instance.AddMessage(s);
            string customEventName = "GameLoaded";
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            // Reads the time recorded under the "LoadableMgr init" key; this method does not start
            // that timer itself.
            eventData.Add("LoadingTime", TimeProfiler.Instance.getTime("LoadableMgr init"));
            Analytics.CustomEvent(customEventName, eventData);
        }

        /// <summary>
        /// call this on the main thread, it executes 1 object at a time, having a low iteration time
        /// iterativeInit - init all your objects, but save the background loaded ones for later
        /// i.e. This very old load mechanism, but does not freeze the game if called on the main thread.
        /// Instead, the caller must continue the load over successive main game threadUpdate calls.
        /// After this function, call updateLoading whenever appropriate to continue
        ///   loading on the background thread, at the appropriate priority levels
        /// </summary>
        public IEnumerable<VoidType> iterativeInit(bool allowBgLoading)
        {
            List<Type> objTypes = ReflectionUtil.GetDirectSubclasses(typeof(LoadableDataObject));
            // Each bare yield hands control back to the caller, so one step of work is done per
            // resume.
            yield return null;
            foreach (Type objType in objTypes)
            {
                // These calls are made only for their caching side effect, so the sort below reads
                // cached values and each reflection lookup gets its own step.
                LoadableUtil.GetLoadBehavior(objType);
                yield return null;
                LoadableUtil.GetLoadPriority(objType);
                yield return null;
            }
            objTypes.Sort(LoadableUtil.CompareLoadableDataObject);
            yield return null;
            foreach (Type objType in objTypes)
            {
                if (allowBgLoading && LoadableUtil.GetLoadBehavior(objType) == LoadBehavior.LOAD_IN_BACKGROUND)
                {
                    backgroundTypes_.Add(objType);
                    continue;
                }
                
                // prepare the JSON input
                string assetPath = LoadableUtil.GetDefaultJsonPath(objType);
                /// NOTE: we use this LoadTextAsset function instead of the standard Unity one, because this one works
                ///   in the init stage, while the Unity one does not, since it needs to have the editor defined to run
                /// NOTE: this only matters when running a version of the game where we load from the engine, not the app
                TextAsset textAsset = EditorUtilWrapper.LoadNecessaryTextAsset(assetPath);
                yield return null;
                JsonNode rootJsonNode = null;
                // Iterative parsing yields null until the root node is ready; the first non-null
                // node is taken as the result.
                foreach (JsonNode jsonNode in Json.IterativeParse(textAsset.text))
                    if (jsonNode != null)
                    {
                        rootJsonNode = jsonNode;
                        break;
                    }
                    else
                        yield return null;
                yield return null;

                // load the LoadableObject from the Json Node
                LoadableData objData = null;
                // Follows the same pattern: null means not done yet, and the first non-null value
                // is the loaded data.
                foreach (LoadableData loadableData in LoadableData.IterativeFromJson(rootJsonNode, false))
                    if (loadableData != null)
                    {
                        objData = loadableData;
                        break;
                    }
                    else
                        yield return null;
                yield return null;
                objData.setLoadableTypeInfo(objType);
                yield return null;
                // this is the part where we actually create the objects
                // where we must be able to load a LoadableObject from the LoadableList
                foreach (VoidType t in objData.iterativeUpdateLoadables())
                    yield return t;
                yield return null;
                foreach (VoidType t in objData.iterativeLoadValues())
                    yield return t;
                yield return null;
            }
            
            // DEBUG: print out performance, json still loads like crap
            List<string> timeStrings = TimeProfiler.Instance.ToStrings();
            foreach (string s in timeStrings)
                DebugConsole.Instance.AddMessage(s);
        }

        /// <summary>
        /// call this during a LoadingState, call this on the MAIN thread, send the timeToLoad t, in order to load something in the background
        /// </summary>
        /// <param name="timeToLoad"></param>
        public void updateLoading(float timeToLoad)
        {
            // The raw request is added to the total before clamping, so a negative value lowers
            // the reported total.
            bgLoadingTime_ += timeToLoad;
            ++updateCalls_;
            // A negative budget is clamped to zero, which still allows one step because the loop
            // checks with <=.
            timeToLoad = Mathf.Max(0, timeToLoad);
            TimeWatch time = new TimeWatch();
            
            time.start();
            
            bool noIterations = false;
            if (backgroundLoading_ == null)
                if (backgroundTypes_.Count > 0)
                {
                    // Takes the first queued type, keeping the sorted order.
                    Type backgroundLoadableType = ListUtil.Shift(backgroundTypes_);
                    backgroundLoading_ = loadTypeInBackground( backgroundLoadableType ).GetEnumerator();
                    // Marks that this call spent time starting a new type; stepping then goes
                    // ahead only if the budget is not already used up.
                    noIterations = true;
                }

            int iterationsSinceCheckingTime = 0;
            if (!noIterations || time.getTimeDelta() <= timeToLoad)
                if (backgroundLoading_ != null)
                {
                    // Time is checked before every step, so one step can overrun the budget by its
                    // own length.
                    while (time.getTimeDelta() <= timeToLoad)
                    {
                        ++iterationsSinceCheckingTime;
                        ++iterations_;
                        if (!backgroundLoading_.MoveNext())
                        {
                            // When this type is finished the slot is cleared, so the next call
                            // starts the next queued type.
                            backgroundLoading_ = null;
                            break;
                        }
                    }
            
                    if (isFinishedBackgroundLoad())
                    {
                        // This is an average of the requested budgets per call, not measured time.
                        // updateCalls_ is at least 1 here, so there is no division by zero.
                        float avgIterationDeltaTime = bgLoadingTime_ / updateCalls_;
                        DebugConsole.Instance.AddMessage(
                            "Loaded " + iterations_ + " objects in " + bgLoadingTime_ +
                            "sec, in " + updateCalls_ + " calls, avg of " + avgIterationDeltaTime + "s/call");
                        List<string> timeStrings = TimeProfiler.Instance.ToStrings();
                        foreach (string s in timeStrings)
                            DebugConsole.Instance.AddMessage(s);
                    }
                }
        }

        /// <summary>
        /// this can run on a separate OS thread
        /// the only issue is we need to make sure the IEnumerable never casts its wraps into
        ///   something it's not supposed to be threadlock protected
        /// we do this by making the loadableType argument AND the actual type that we run
        ///   thread safe by protecting them from having multiple threads against
        ///   static vars and the static Instance var
        /// oh and also we have to make sure the IEnumerable doesn't create any objects that are
        ///   derived from any object that throws
        /// ...while in the editor, at least    
        /// </summary>
        public IEnumerable<VoidType> loadTypeInBackground(Type loadableType)
        {
            string assetPath = loadableType.GetDefaultJsonPath();
            /// NOTE: we use this LoadTextAsset function instead of the standard Unity one, because this one works
            ///   in the init stage, while the Unity one does not, since it needs to have the editor defined to run
            /// NOTE: this only matters when running a version of the game where we load from the engine, not the app
            TextAsset textAsset = EditorUtilWrapper.LoadNecessaryTextAsset(assetPath);

            // ugh we have to do this mess in order to call our parse function LAZILY over several yields
            JsonNode rootJsonNode = null;
            foreach (JsonNode jsonNode in Json.IterativeParse(textAsset.text))
            {
                yield return null;
                if (jsonNode != null)
                {
                    rootJsonNode = jsonNode;
                    break;
                }
            }
            yield return null;

            // load the LoadableObject from the Json Node
            LoadableData objData = null;
            foreach (LoadableData loadableData in LoadableData.IterativeFromJson(rootJsonNode, false))
            {
                yield return null;
                if (loadableData != null)
                {
                    objData = loadableData;
                    break;
                }
            }
            yield return null;
            objData.setLoadableTypeInfo(loadableType);
            yield return null;

            // this is the part where we actually create the objects
            // where we must be able to load a LoadableObject from the LoadableList
            foreach (VoidType t in objData.iterativeUpdateLoadables())
                yield return t;
            foreach (VoidType t in objData.iterativeLoadValues())
                yield return t;
        }

        /// <summary>
        /// True only when no type is in progress and none are waiting; it is also true before init
        /// has queued anything.
        /// </summary>
        public bool isFinishedBackgroundLoad()
        {
            return (backgroundLoading_ == null) && (backgroundTypes_.Count == 0);
        }
    }
}
