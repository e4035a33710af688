/*
 * Keeps an audio clip as an asset path string, lets the editor pick the clip in an object field,
 * and saves the path as JSON under keys N and P. CreateInstance makes the instance that holds the
 * callback. FromJson makes instances with no callback, and load passes the clip at such an
 * instance's path to the holder's callback.
 */
namespace Loading {

//---------------------------------------------

// AudioClip loader.
public class LoadableAudioClip : Loadable {

    /// <summary>
    /// Asset path of the clip; an empty string means no clip.
    /// </summary>
    protected string param_;
    /// <summary>
    /// Clip shown in the object field, kept between GUI passes so the path is looked up only while
    /// this is null.
    /// </summary>
    UnityEngine.AudioClip guiAudioClip_;

    public static LoadableAudioClip
        CreateInstance(
            string loadParamName,
            UnityEngine.AudioClip defaultVal,
            System.Action<object, UnityEngine.AudioClip> loadCallback
        ) {
        return new LoadableAudioClip(){
            name_=loadParamName,
            param_=defaultVal==null ? "" : Util.EditorUtilWrapper.GetAssetPath(defaultVal),
            loadCallback_=loadCallback,
        };
    }

    protected System.Action<object, UnityEngine.AudioClip> loadCallback_ = null;

    protected LoadableAudioClip()
        : base("") {
    }

    public override bool
        isDefault(Loadable defaultLoadable) {
        var defaultVal = (LoadableAudioClip)defaultLoadable;
        return param_==defaultVal.param_;
    }

    public override void
        load(object target, Loadable valueLoadable) {
        var val = (LoadableAudioClip)valueLoadable;
        // The callback is this instance's and the path is valueLoadable's, so an instance from
        // FromJson can be the value side.
        loadCallback_(target, Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.AudioClip>(val.param_));
    }

    public override System.Object getValue() {
        // An empty or null path returns null without any asset lookup.
        if (param_==null || param_=="") {
            return null;
        }

        return Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.AudioClip>(param_);
    }

    protected override void doOnGUI() {
        // If the tag was changed, update the clip.
        if (guiAudioClip_==null
            && param_!=null && param_!="") {
            guiAudioClip_ = Util.EditorUtilWrapper.LoadAssetAtPath<UnityEngine.AudioClip>(param_);
            if (guiAudioClip_==null) {
                // A path that no longer loads is cleared, so the lookup is not repeated on every
                // later pass.
                param_ = "";
            }
        }

        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        Util.EditorUtilWrapper.BeginTempIndent();
        guiAudioClip_
            = Util.EditorUtilWrapper.ObjectField(
                guiAudioClip_,
                typeof(UnityEngine.AudioClip),
                false
            ) as UnityEngine.AudioClip;
        Util.EditorUtilWrapper.EndTempIndent();

        // If the clip was changed, update the tag.
        if (UnityEngine.GUI.changed) {
            // Clearing the field stores an empty path; picking a clip stores its asset path.
            param_ = guiAudioClip_==null ? "" : Util.EditorUtilWrapper.GetAssetPath(guiAudioClip_);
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
        return new LoadableAudioClip
            {
              param_ = (string)data["P"],
              name_ = (string)data["N"]
            };
    }

}

}  // namespace Loading
