/*
 * Edits an unsigned integer held in an int field. init casts the uint in, load and getValue cast
 * it back out, and JSON keeps the int's decimal text under P.
 */
namespace Loading {

//--------------------------------------------------------

// uint loader.
public class LoadableUint : Loadable {

    /// <summary>
    /// Held as int because the editor field works in int; the value is cast back to uint when handed
    /// out.
    /// </summary>
    protected int param_;
    protected System.Action<object, uint> loadCallback_;

    // commands.
    public static LoadableUint
        CreateInstance(
            string loadParamName,
            uint defaultVal,
            System.Action<object, uint> loadCallback
        ) {
        var ret = new LoadableUint();
        ret.init(loadParamName, defaultVal, loadCallback);
        return ret;
    }

    public LoadableUint()
        : base("") {
    }

    public void
        init(
            string loadParamName,
            uint defaultVal,
            System.Action<object, uint> loadCallback
        ) {
        name_ = loadParamName;
        // In an unchecked context, 3000000000 wraps to -1294967296, and the uint cast in load or
        // getValue turns it back into 3000000000.
        param_ = (int)defaultVal;

        loadCallback_ = loadCallback;
    }

    public override bool
        isDefault(Loadable defaultLoadable) {
        var defaultVal = (LoadableUint)defaultLoadable;
        return param_ == defaultVal.param_;
    }

    public override void
        load(object target, Loadable valueLoadable) {
        var val = (LoadableUint)valueLoadable;
        // The value comes from valueLoadable and the callback from this instance, so an instance
        // read by FromJson can supply the value.
        loadCallback_(target, (uint)val.param_);
    }

    protected override void doOnGUI() {
        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        Util.EditorUtilWrapper.BeginTempIndent();
        // A negative stored value is shown as 0, but param_ keeps it unless the field is edited,
        // because the entry is copied back only when GUI.changed is set.
        var entered = Util.EditorUtilWrapper.IntField(param_ < 0 ? 0 : param_);
        if (UnityEngine.GUI.changed) {
            param_ = entered;
        }
        Util.EditorUtilWrapper.EndTempIndent();

        Util.EditorUtilWrapper.EndHorizontal();
    }

    public override System.Object getValue() {
        return (uint)param_;
    }

    protected override Util.JsonNode doToJson() {
        var jsonNode = Util.Json.Create();
        jsonNode["N"] = name_;
        jsonNode["P"] = param_.ToString();
        return jsonNode;
    }

    public static Loadable FromJson(Util.JsonNode data, bool loadForEditor) {
        var instance = new LoadableUint();
        instance.name_ = (string)data["N"];
        // int.Parse throws if P is not integer text; whatever doToJson wrote, including a wrapped
        // negative, parses back to the same int.
        instance.param_ = int.Parse((string)data["P"]);
        return instance;
    }

}

}  // namespace Loading
