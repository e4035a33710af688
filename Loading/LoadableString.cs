/*
 * Edits a string parameter in a text field and saves it as JSON, with the name under N and the
 * text under P.
 */
namespace Loading {

//----------------------------------------------------------

// string loader.
public class LoadableString : LoadableParam<string> {

    public static LoadableString
        CreateInstance(
            string loadParamName,
            string defaultVal,
            System.Action<object, string> loadCallback
        ) {
        var ret = new LoadableString();
        ret.init(loadParamName, defaultVal, loadCallback);
        return ret;
    }

    protected override void doOnGUI() {
        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        Util.EditorUtilWrapper.BeginTempIndent();
        // The returned text replaces param_ on every GUI pass, not only when GUI.changed is set.
        param_ = Util.EditorUtilWrapper.TextField(param_);
        Util.EditorUtilWrapper.EndTempIndent();

        Util.EditorUtilWrapper.EndHorizontal();
    }

    protected override Util.JsonNode doToJson() {
        var jsonNode = Util.Json.Create();
        jsonNode["N"] = name_;
        jsonNode["P"] = param_;
        return jsonNode;
    }

    public static Loadable FromJson(Util.JsonNode data, bool loadForEditor) {
        var instance = new LoadableString();
        instance.name_ = (string)data["N"];
        instance.param_ = (string)data["P"];
        // A null P becomes an empty string, so an instance from FromJson never holds null text.
        if (instance.param_ == null) {
            instance.param_ = "";
        }
        return instance;
    }
}

}  // namespace Loading
