/*
 * Edits a Vector3 parameter as one row of X, Y and Z float fields under the parameter's label and
 * saves it as JSON. N keeps the name and P the vector text. FromJson reads the text back through
 * Vector3Util.Parse.
 */
namespace Loading {

//------------------------------------------------

// Vector3 loader.
public class LoadableVector3 : LoadableParam<UnityEngine.Vector3> {

    public static LoadableVector3
        CreateInstance(
            string loadParamName,
            UnityEngine.Vector3 defaultVal,
            System.Action<object, UnityEngine.Vector3> loadCallback
        ) {
        var ret = new LoadableVector3();
        ret.init(loadParamName, defaultVal, loadCallback);
        return ret;
    }

    protected override void doOnGUI() {
        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        // These GUIContent objects are rebuilt on every pass and used both to draw each axis label
        // and to measure its width.
        var xContent = new UnityEngine.GUIContent( "X" );
        var yContent = new UnityEngine.GUIContent( "Y" );
        var zContent = new UnityEngine.GUIContent( "Z" );

        Util.EditorUtilWrapper.BeginTempIndent();
        // The label is sized to its own text in the current GUI skin, leaving the three expanding
        // float fields to share the remaining width.
        Util.EditorUtilWrapper.LabelField(
            xContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( xContent ).x ) );  // Not EditorUtilWrapper
        // Components are assigned one at a time straight into param_ on every pass.
        param_.x = Util.EditorUtilWrapper.FloatField(param_.x, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.LabelField(
            yContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( yContent ).x ) );  // Not EditorUtilWrapper
        param_.y = Util.EditorUtilWrapper.FloatField(param_.y, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.LabelField(
            zContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( zContent ).x ) );  // Not EditorUtilWrapper
        param_.z = Util.EditorUtilWrapper.FloatField(param_.z, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.EndTempIndent();

        Util.EditorUtilWrapper.EndHorizontal();
    }

    // Don't set default values no matter what.
    protected override Util.JsonNode doToJson() {
        // For the vector (1, 0.25, -3), P is stored as (1, 0.25, -3).
        var jsonNode = Util.Json.Create();
        jsonNode["N"] = name_;
        // The text has Vector3.ToString's layout, which Vector3Util.Parse accepts on load, with
        // round-trip components, so nothing is rounded.
        jsonNode["P"] = "(" + param_.x.ToString("R") + ", " + param_.y.ToString("R") + ", " + param_.z.ToString("R") + ")";
        return jsonNode;
    }

    public static Loadable FromJson(Util.JsonNode data, bool loadForEditor) {
        // N is copied directly into the name, and P goes to Vector3Util.Parse; no callback is set
        // on the new instance.
        return new LoadableVector3
            {
              name_ = (string)data["N"],
              param_ = Math.Vector3Util.Parse( (string)data["P"] ),
            };
    }

}

}  // namespace Loading
