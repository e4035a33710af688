/*
 * Holds a sprite as an asset path string that the editor edits through an object field and JSON
 * stores under keys N and P. CreateInstance converts the default sprite to its path and keeps the
 * callback. Instances from FromJson have only a name and a path, and load feeds the sprite at such
 * a path to the creating instance's callback.
 */
namespace Loading {

//--------------------------------------------------

// Sprite loader.
public class LoadableSprite : Loadable {

    /// <summary>
    /// Sprite asset path, empty when no sprite is set.
    /// </summary>
    protected string param_;
    /// <summary>
    /// Sprite cached for the object field across GUI passes.
    /// </summary>
    UnityEngine.Sprite guiSprite_;

    public static LoadableSprite
        CreateInstance(
            string loadParamName,
            UnityEngine.Sprite defaultVal,
            System.Action<object, UnityEngine.Sprite> loadCallback
        ) {
        return new LoadableSprite(){
            name_=loadParamName,
            param_=defaultVal==null ? "" : Util.EditorUtilWrapper.GetAssetPath(defaultVal),
            loadCallback_=loadCallback,
        };
    }

    protected System.Action<object, UnityEngine.Sprite> loadCallback_ = null;

    protected LoadableSprite()
        : base("") {
    }

    public override bool
        isDefault(Loadable defaultLoadable) {
        var defaultVal = (LoadableSprite)defaultLoadable;
        return param_==defaultVal.param_;
    }

    public override void
        load(object target, Loadable valueLoadable) {
        var val = (LoadableSprite)valueLoadable;
        loadCallback_(target, Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(val.param_));
    }

    public override System.Object getValue() {
        // Null and empty paths both give null here.
        if (param_==null || param_=="") {
            return null;
        }

        return Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(param_);
    }

    protected override void doOnGUI() {
        // If the tag was changed, update the sprite.
        if (guiSprite_==null
            && param_!=null && param_!="") {
            guiSprite_ = Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.Sprite>(param_);
            if (guiSprite_==null) {
                // An unresolvable path is replaced with empty, so the field then shows no sprite
                // and no further lookups happen.
                param_ = "";
            }
        }

        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        Util.EditorUtilWrapper.BeginTempIndent();
        guiSprite_
            = Util.EditorUtilWrapper.ObjectField(
                guiSprite_,
                typeof(UnityEngine.Sprite),
                false
            ) as UnityEngine.Sprite;
        Util.EditorUtilWrapper.EndTempIndent();

        // If the sprite was changed, update the tag.
        if (UnityEngine.GUI.changed) {
            // The stored path follows the object field's result whenever GUI.changed is set.
            param_ = guiSprite_==null ? "" : Util.EditorUtilWrapper.GetAssetPath(guiSprite_);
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
        return new LoadableSprite
            {
              name_ = (string)data["N"],
              param_ = (string)data["P"],
            };
    }
}

}  // namespace Loading
