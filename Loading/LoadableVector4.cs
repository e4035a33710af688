/*
 * Edits a Vector4 parameter as a single row of X, Y, Z and W float fields after the parameter's
 * label, and saves it as JSON. N holds the name and P the vector text, which FromJson converts
 * with Vector4Util.Parse.
 */
namespace Loading {

//-------------------------------------------

// Vector4 loader.
public class LoadableVector4 : LoadableParam<UnityEngine.Vector4> {

    public static LoadableVector4
        CreateInstance(
            string loadParamName,
            UnityEngine.Vector4 defaultVal,
            System.Action<object, UnityEngine.Vector4> loadCallback
        ) {
        var ret = new LoadableVector4();
        ret.init(loadParamName, defaultVal, loadCallback);
        return ret;
    }

    protected override void doOnGUI() {
        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        // One GUIContent per axis is created on every pass and serves both to draw the label and
        // to measure it.
        var xContent = new UnityEngine.GUIContent( "X" );
        var yContent = new UnityEngine.GUIContent( "Y" );
        var zContent = new UnityEngine.GUIContent( "Z" );
        var wContent = new UnityEngine.GUIContent( "W" );

        Util.EditorUtilWrapper.BeginTempIndent();
        // The label width comes from GUI.skin's label style measuring this text, so each label
        // takes only its own width.
        Util.EditorUtilWrapper.LabelField(
            xContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( xContent ).x ) );
        // Each float field expands, so the four fields divide whatever space the labels leave, and
        // each result overwrites its component every pass.
        param_.x = Util.EditorUtilWrapper.FloatField(param_.x, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.LabelField(
            yContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( yContent ).x ) );
        param_.y = Util.EditorUtilWrapper.FloatField(param_.y, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.LabelField(
            zContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( zContent ).x ) );
        param_.z = Util.EditorUtilWrapper.FloatField(param_.z, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.LabelField(
            wContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( wContent ).x ) );
        param_.w = Util.EditorUtilWrapper.FloatField(param_.w, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.EndTempIndent();

        Util.EditorUtilWrapper.EndHorizontal();
    }

    // Don't set default values no matter what.
    protected override Util.JsonNode doToJson() {
        // A vector (0.5, 1, -2, 3) is stored as the text (0.5, 1, -2, 3), with the parameter name
        // beside it under N.
        var jsonNode = Util.Json.Create();
        jsonNode["N"] = name_;
        // The stored text has Vector4.ToString's layout, which Vector4Util.Parse reads; the
        // components are written round-trip, so they reload exactly.
        jsonNode["P"] = "(" + param_.x.ToString("R") + ", " + param_.y.ToString("R") + ", " + param_.z.ToString("R") + ", " + param_.w.ToString("R") + ")";
        return jsonNode;
    }

    public static Loadable FromJson(Util.JsonNode data, bool loadForEditor) {
        // The instance built here has a name and a vector but no load callback of its own.
        return new LoadableVector4
            {
              name_ = (string)data["N"],
              param_ = Math.Vector4Util.Parse( (string)data["P"] ),
            };
    }

}

}  // namespace Loading
