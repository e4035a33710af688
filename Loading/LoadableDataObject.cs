namespace Loading {
	/// <summary>
	/// Base of the data objects (GameMgr, GraphicMgr, FontMgr, SoundMgr, ...). LoadableMgr finds its
	/// direct subclasses and loads each from Assets/Resources/Data/&lt;TypeName&gt;Json.txt through
	/// their static GetLoadables().
	/// </summary>
	public abstract class LoadableDataObject {
		protected LoadableDataObject() {}
	}
}
