/*
 * Edits a Vector2 parameter as one labelled row of X and Y float fields and saves it as JSON. N
 * holds the name, and P holds the vector text that FromJson hands to Vector2Util.Parse.
 */
namespace Loading {

//----------------------------------------------------------

// Vector2 loader.
public class LoadableVector2 : LoadableParam<UnityEngine.Vector2> {

    public static LoadableVector2
        CreateInstance(
            string loadParamName,
            UnityEngine.Vector2 defaultVal,
            System.Action<object, UnityEngine.Vector2> loadCallback
        ) {
        var ret = new LoadableVector2();
        ret.init(loadParamName, defaultVal, loadCallback);
        return ret;
    }

    protected override void doOnGUI() {
        Util.EditorUtilWrapper.BeginHorizontal();

        Util.EditorUtilWrapper.IndentedPrefixLabel(name_);

        var xContent = new UnityEngine.GUIContent( "X" );
        var yContent = new UnityEngine.GUIContent( "Y" );
        Util.EditorUtilWrapper.BeginTempIndent();
        // Each axis label is as wide as its own text, so the two float fields, which expand, split
        // the rest of the row.
        Util.EditorUtilWrapper.LabelField(
            xContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( xContent ).x ) );  // Not EditorUtilWrapper
        // Each component is overwritten with the field's value on every pass, whether or not it
        // was edited.
        param_.x = Util.EditorUtilWrapper.FloatField(param_.x, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.LabelField(
            yContent,
            UnityEngine.GUILayout.Width(
                UnityEngine.GUI.skin.label.CalcSize( yContent ).x ) );  // Not EditorUtilWrapper
        param_.y = Util.EditorUtilWrapper.FloatField(param_.y, UnityEngine.GUILayout.ExpandWidth(true));
        Util.EditorUtilWrapper.EndTempIndent();

        Util.EditorUtilWrapper.EndHorizontal();
    }

    // Don't set default values no matter what.
    protected override Util.JsonNode doToJson() {
        // With x = 0.5 and y = -2, the stored P text is (0.5, -2).
        var jsonNode = Util.Json.Create();
        jsonNode["N"] = name_;
        // Saved in Vector2.ToString's "(x, y)" layout with round-trip components, so
        // Vector2Util.Parse reads back the same value.
        jsonNode["P"] = "(" + param_.x.ToString("R") + ", " + param_.y.ToString("R") + ")";
        return jsonNode;
    }

    public static Loadable FromJson(Util.JsonNode data, bool loadForEditor) {
        // The result has a name and a vector but no callback.
        return new LoadableVector2
            {
              name_ = (string)data["N"],
              param_ = Math.Vector2Util.Parse( (string)data["P"] ),
            };
    }

}  // class LoadableVector2

}  // namespace Loading
