/*
 * Keeps a material as an asset path string, shows it in an editor object field, and saves the path
 * as JSON under keys N and P. CreateInstance turns a default material into its path and holds the
 * callback. load resolves the path of the instance passed in, which may come from FromJson and
 * carry no callback, and calls this instance's callback with the material.
 */
namespace Loading {

//---------------------------------------------

// Material loader.
public class LoadableMaterial : Loadable {

    /// <summary>
    /// Asset path of the material; empty stands for none.
    /// </summary>
    protected string param_;
    /// <summary>
    /// Material shown in the editor, loaded from param_ only while this field is null.
    /// </summary>
    UnityEngine.Material guiMaterial_;

    public static LoadableMaterial
        CreateInstance(
            string loadParamName,
            UnityEngine.Material defaultVal,
            System.Action<object, UnityEngine.Material> loadCallback
        ) {
        return new LoadableMaterial(){
            name_=loadParamName,
            param_=defaultVal==null ? "" : Util.EditorUtilWrapper.GetAssetPath(defaultVal),
            loadCallback_=loadCallback
        };
    }

    protected System.Action<object, UnityEngine.Material> loadCallback_ = null;

    protected LoadableMaterial()
        : base("") {
    }

    public override bool
        isDefault(Loadable defaultLoadable) {
        var defaultVal = (LoadableMaterial)defaultLoadable;
        // Two instances count as equal when their path strings match; both being empty also
        // counts.
        return param_==defaultVal.param_;
    }

    public override void
        load(object target, Loadable valueLoadable) {
        var val = (LoadableMaterial)valueLoadable;
        // A path that does not load hands whatever LoadAssetAtPath returns for it to the callback.
        loadCallback_(target, Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Material>(val.param_));
    }

    public override System.Object getValue() {
        if (param_==null || param_=="") {
            return null;
        }

        return Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Material>(param_);
    }

    protected override void doOnGUI() {
        // If the tag was changed, update the material.
        if (guiMaterial_==null
            && param_!=null && param_!="") {
            guiMaterial_ = Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Material>(param_);
            if (guiMaterial_==null) {
                // An unloadable path is reset to empty, which also stops the lookup above from
                // running again.
                param_ = "";
            }
        }

        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        Util.EditorUtilWrapper.BeginTempIndent();
        guiMaterial_
            = Util.EditorUtilWrapper.ObjectField(
                guiMaterial_,
                typeof(UnityEngine.Material),
                false
            ) as UnityEngine.Material;
        Util.EditorUtilWrapper.EndTempIndent();

        // If the material was changed, update the tag.
        if (UnityEngine.GUI.changed) {
            // The path is recomputed from the field's material whenever GUI.changed is set after
            // the field is drawn.
            param_ = guiMaterial_==null ? "" : Util.EditorUtilWrapper.GetAssetPath(guiMaterial_);
        }

        Util.EditorUtilWrapper.EndHorizontal();
    }

    // Don't set default values no matter what.
    protected override Util.JsonNode doToJson() {
        var jsonNode = Util.Json.Create();
        jsonNode["N"] = name_;
        jsonNode["P"] = param_==null ? "" : param_;
        return jsonNode;
    }

    public static Loadable FromJson(Util.JsonNode data, bool loadForEditor) {
        return new LoadableMaterial
            {
              name_ = (string)data["N"],
              param_ = (string)data["P"],
            };
    }

}  // class LoadableMaterial

}  // namespace Loading
