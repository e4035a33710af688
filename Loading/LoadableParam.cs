using System;
using Util;


namespace Loading
{
    /// <summary>
    /// An individual LoadableData unit on a single object
    /// This one has a single parameter for its "value", and so unlike a LoadableObject, doesn't need special wrapping
    /// </summary>
    public abstract class LoadableParam<ParamType> : Loadable
    {
        protected ParamType param_;

        /// <summary>
        /// This is the callback that must be defined the same in both this function and the JSON loading function
        /// If the target object is the one holding the param, set it here
        /// The target object is the object passed into the LoadableData function list
        /// </summary>
        protected Action<object, ParamType> loadCallback_ = null;

        /// <summary>
        /// Used by subclasses that call init afterwards; until then the name is "" and the callback
        /// is null.
        /// </summary>
        protected LoadableParam()
            : base("")
        { }
        protected LoadableParam(string loadParamName, ParamType defaultVal, Action<object, ParamType> loadCallback)
            : base(loadParamName)
        {
            param_ = defaultVal;
            loadCallback_ = loadCallback;
        }
        /// <summary>
        /// Does the same job as the three-argument constructor, for objects built with the empty
        /// constructor.
        /// </summary>
        protected void init(string loadParamName, ParamType defaultVal, Action<object, ParamType> loadCallback)
        {
            name_ = loadParamName;
            param_ = defaultVal;
            loadCallback_ = loadCallback;
        }

        /// <summary>
        /// The cast throws if defaultLoadable holds a different ParamType; a null param_ throws on
        /// Equals.
        /// </summary>
        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableParam<ParamType> defaultParam = (LoadableParam<ParamType>)defaultLoadable;
            return this.param_.Equals(defaultParam.param_);
        }
        /// <summary>
        /// Applies the value held by valueLoadable, not this object's own param_, to the target.
        /// </summary>
        public override void load(object target, Loadable valueLoadable)
        {
            LoadableParam<ParamType> valueParam = (LoadableParam<ParamType>) valueLoadable;
            loadCallback_(target, valueParam.param_);
        }

        // not sure how to handle inheritance here, just problem for inherited types...
        public override object getValue()
        {
            // For cloneable types a clone is returned, so callers cannot change the stored value;
            // other values are returned as they are.
            if (typeof(ICloneable).IsAssignableFrom(typeof(ParamType)))
                return (ParamType)((ICloneable) param_).Clone();
            else
                return param_;
        }
    }
}
