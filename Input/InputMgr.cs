/*
 * Collects keyboard, mouse-button, mouse-move and wheel events, stamps each with the current
 * update tick, and then consumes them one tick at a time. The consumed events drive per-key
 * states, keyboard, action and wheel listeners, and hover and click callbacks on interactive
 * objects. In live mode, an InputListener MonoBehaviour appends records from OnGUI to three record
 * rings with sentinel heads. Alternatively, init can load an exported log, and then no listener
 * object is created. Each update applies queued listener changes, consumes this tick's records,
 * advances key states, calls listeners and then increments the tick. Mouse buttons use extra key
 * cells past the largest KeyCode, and four internal LEFT_MOUSE action listeners drive the
 * interactive-object callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using Scene;
using Collision;
using Glitch;
using Util;
using Math;

namespace Input
{
	public class InputMgr
	{
		/// <summary>
		/// Turns each GUI event into a record on the singleton: key events, mouse buttons 0 and 1,
		/// and scroll events. Any other event type records nothing.
		/// </summary>
		class InputListener : MonoBehaviour
		{
			public void OnGUI()
			{
				if(Event.current.isKey)
				{
					// Every key event that is not KeyUp is recorded as DOWN, including repeats. A
					// repeated DOWN on a held key leaves it DOWN in updateKeyStates and does not
					// produce a new PRESSED.
					if(Event.current.type == EventType.KeyUp)
					{
						InputMgr.Instance.onKeyUp((int)Event.current.keyCode);
					}
					else
					{
						InputMgr.Instance.onKeyDown((int)Event.current.keyCode);
					}
				}
				else if(Event.current.isMouse)
				{
					int button;
					
					// Buttons 0 and 1 map onto the extra left-click and right-click cells, and any
					// other button returns without a record. Drag events match neither MouseDown
					// nor MouseUp, so they also record nothing.
					if(Event.current.button == 0)
					{
						button = InputMgr.LEFT_CLICK_KEY_CODE;
					}
					else if(Event.current.button == 1)
					{
						button = InputMgr.RIGHT_CLICK_KEY_CODE;
					}
					else
					{
						return;
					}
					
					if(Event.current.type == EventType.MouseDown)
					{
						InputMgr.Instance.onKeyDown(button);
					}
					else if(Event.current.type == EventType.MouseUp)
					{
						InputMgr.Instance.onKeyUp(button);
					}
				}
				else if(Event.current.type == EventType.ScrollWheel)
				{
					InputMgr.Instance.onMouseWheel(Event.current.delta);
				}
			}
		}
		
		/// <summary>
		/// Codes at or beyond KEY_STATE_COUNT are dropped because they would index past the state
		/// tables. The record carries timeStamp_, which update increments at its end, so an event
		/// arriving between updates is consumed by the next update.
		/// </summary>
		private void onKeyDown(int keyCode)
		{
			if(keyCode >= KEY_STATE_COUNT)
			{
				return;
			}
			KeyRecord mRecord = new KeyRecord(keyCode, InputState.DOWN, timeStamp_);
			// exportInputLog walks a ring from the head's next_ back to the head, so inserting
			// before the head puts the new record last and keeps records in arrival order.
			keyRecords_.addBefore(mRecord);
		}	
		
		private void onKeyUp(int keyCode)
		{
			KeyRecord mRecord = new KeyRecord(keyCode, InputState.UP, timeStamp_);
			keyRecords_.addBefore(mRecord);
		}
		
		private void onMouseMove(Vector2 position)
		{
			// Positions are floored to whole numbers in the record, and updateMouse later copies
			// these floored values into mousePos_.
			MoveRecord mRecord = new MoveRecord(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), timeStamp_);
			moveRecords_.addBefore(mRecord);
		}
		
		private void onMouseWheel(Vector2 delta)
		{
			WheelRecord mRecord = new WheelRecord(delta, timeStamp_);
			wheelRecords_.addBefore(mRecord);
		}
		
		/// <summary>
		/// Returns the largest KeyCode value plus one, so the largest code still gets a cell. Every
		/// name is parsed instead of using the name count because KeyCode values are not
		/// contiguous. Names that share a value parse to the same number and do not change the
		/// maximum.
		/// </summary>
		private static int FindKeyCodeArrLength()
		{
			string[] keyCodeNames = Enum.GetNames(typeof(KeyCode));
			int count = keyCodeNames.Length;
			
			int maxVal = 0;
			
			for(int i = 0; i < count; i++)
			{
				int currVal = (int)(KeyCode)Enum.Parse(typeof(KeyCode), keyCodeNames[i]);
				if(currVal > maxVal)
				{
					maxVal = currVal;
				}
			}
				
			return maxVal + 1;
		}
		
		/// <summary>
		/// Used as the factory when ListUtil.Create builds one broadphase per SceneType.
		/// </summary>
		private static CollisionTree<InteractiveObject> CreateInterObjBroadphase ()
		{
			return new CollisionTree<InteractiveObject>(false);
		}
		
		/// <summary>
		/// Maps the value strings from the actions XML to KeyCodes. addAction lowercases before
		/// looking up, so only lowercase keys are needed, and a value missing from this table makes
		/// the indexer throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<string, KeyCode> KEYCODES = new Dictionary<string, KeyCode>()
			{
				{"a", KeyCode.A},
				{"b", KeyCode.B},
				{"c", KeyCode.C},
				{"d", KeyCode.D},
				{"e", KeyCode.E},
				{"f", KeyCode.F},
				{"g", KeyCode.G},
				{"h", KeyCode.H},
				{"i", KeyCode.I},
				{"j", KeyCode.J},
				{"k", KeyCode.K},
				{"l", KeyCode.L},
				{"m", KeyCode.M},
				{"n", KeyCode.N},
				{"o", KeyCode.O},
				{"p", KeyCode.P},
				{"q", KeyCode.Q},
				{"r", KeyCode.R},
				{"s", KeyCode.S},
				{"t", KeyCode.T},
				{"u", KeyCode.U},
				{"v", KeyCode.V},
				{"w", KeyCode.W},
				{"x", KeyCode.X},
				{"y", KeyCode.Y},
				{"z", KeyCode.Z},
				{"left", KeyCode.LeftArrow},
				{"right", KeyCode.RightArrow},
				{"up", KeyCode.UpArrow},
				{"down", KeyCode.DownArrow},
				{" ", KeyCode.Space},
				{"1", KeyCode.Alpha1},
				{"2", KeyCode.Alpha2},
				{"3", KeyCode.Alpha3},
				{"4", KeyCode.Alpha4},
				{"5", KeyCode.Alpha5},
				{"6", KeyCode.Alpha6},
				{"7", KeyCode.Alpha7},
				{"8", KeyCode.Alpha8},
				{"9", KeyCode.Alpha9},
				{"0", KeyCode.Alpha0},
			};
			
		/// <summary>
		/// Cells run from 0 to the largest KeyCode value, plus three extra. With a largest value of
		/// M, BACK is M+1, LEFT_CLICK is M+2, RIGHT_CLICK is M+3 and the count is M+4.
		/// </summary>
		private static readonly int KEY_STATE_COUNT = FindKeyCodeArrLength() + 3;//includes extra cells for back button, left-click and right-click
		
		private static readonly int BACK_KEY_CODE = KEY_STATE_COUNT - 3;
		private static readonly int LEFT_CLICK_KEY_CODE = KEY_STATE_COUNT - 2;
		private static readonly int RIGHT_CLICK_KEY_CODE = KEY_STATE_COUNT - 1;
		
		/// <summary>
		/// Must stay below the key-code statics. Static initializers run in textual order, so the
		/// constructor then sees KEY_STATE_COUNT and the click codes already set. During this
		/// initializer Instance is still null, so the constructor's guard passes once and throws on
		/// any later construction.
		/// </summary>
		public static readonly InputMgr Instance = new InputMgr();
		
		//General use members
		private int touchHoverTicks_;
		/// <summary>
		/// Holds the tick of the last left-button release, copied from timeStamp_ by handleReleased
		/// and compared against the current tick in handleUp.
		/// </summary>
		private float timeSinceTouch_ = 0.0f;
		
		//Input ecxlusivity members
		private InputGroup activeGroup_ = InputGroup.DEFAULT;
		
		//Mouse wheel member
		private Vector2 mouseWheelDelta_ = Vector2Util.ZERO;
		
		//Timestamp member
		private int timeStamp_ = 0;
		
		//Key Tracking members
		private List<InputState> keyStates_;
		/// <summary>
		/// Each cell has a queue of raw DOWN or UP states from records, and updateKeyStates takes
		/// one per update. A press and release in the same tick are therefore seen across two
		/// updates instead of cancelling. keyStates_ above holds one InputState per cell, and every
		/// cell starts UP.
		/// </summary>
		private List<List<InputState>> keyStateBuffers_;
		/// <summary>
		/// A cell's flag stays true while its buffer still holds states, and updateKeyStates only
		/// touches flagged cells.
		/// </summary>
		private List<bool> keyChangedList_;
		/// <summary>
		/// Lists the cells set to PRESSED or RELEASED during one update. decayKeyStates turns them
		/// into DOWN or UP at the start of the next update, so each edge state lasts exactly one
		/// update.
		/// </summary>
		private List<int> awaitingCleanup_ = new List<int>();
		
		//Mouse Tracking members
		private Vector2 mousePos_ = Vector2Util.ZERO;
		
		//Mobile support members
		private float initialScale_ = 1f;
		/// <summary>
		/// Screen size at init time; mapPositionToDefaultDims divides the current height by its y
		/// to follow later resizes.
		/// </summary>
		private Vector2 initialScreenDims_ = Vector2Util.ZERO;
		/// <summary>
		/// Design-space size that mouse positions are mapped into.
		/// </summary>
		private AABBox defaultDims_ = AABBox.ZERO;
		
		//Listener mappings
		//actionMap_ :: InputAction -> List[key codes] - this needs to be processed on a per game basis!
		//actionListeners_ :: InputAction -> List[InputActionListener]
		//keyboardListeners_ :: List[InputActionListener]
		//mouseWheelListeners_ :: List[InputActionListener]
		private List<List<int>> actionMap_ = ListUtil.Create<List<int>>(InputAction.SIZE.val_);
		/// <summary>
		/// Indexed by InputAction value, and each entry holds the listeners for that action.
		/// </summary>
		private List<List<InputActionListener<Func<InputAction, InputState, bool>>>> actionListeners_ = ListUtil.Create<List<InputActionListener<Func<InputAction, InputState, bool>>>>(InputAction.SIZE.val_);
		private List<InputActionListener<Func<int, InputState, bool>>> keyboardListeners_ = new List<InputActionListener<Func<int, InputState, bool>>>();
		private List<InputActionListener<Func<Vector2, bool>>> mouseWheelListeners_ = new List<InputActionListener<Func<Vector2, bool>>>();
		
		//Batching deltas
		private List<InputActionListenerInfo<Func<InputAction, InputState, bool>>> actionListenersDelta_ = new List<InputActionListenerInfo<Func<InputAction, InputState, bool>>>();
		/// <summary>
		/// Add and remove requests for all three listener kinds are queued here and applied at the
		/// start of the next update. Callbacks can therefore add or remove listeners while the
		/// listener lists are being iterated.
		/// </summary>
		private List<InputActionListenerInfo<Func<int, InputState, bool>>> keyboardListenersDelta_ = new List<InputActionListenerInfo<Func<int, InputState, bool>>>();
		private List<InputActionListenerInfo<Func<Vector2, bool>>> mouseWheelListenersDelta_ = new List<InputActionListenerInfo<Func<Vector2, bool>>>();
		
		//Lists of interactive objects
		internal Vector2 viewportMousePos_ = default(Vector2);
		/// <summary>
		/// Scratch list for one viewport: gatherOnCollision fills it, gatherInteractiveObjects
		/// sorts and drains it, and then it is cleared.
		/// </summary>
		internal List<InteractiveObject> potentialInterObjs_ = new List<InteractiveObject>();
		internal List<CollisionTree<InteractiveObject>> interactiveObjs_ = ListUtil.Create<CollisionTree<InteractiveObject>>(SceneType.SIZE.val_, CreateInterObjBroadphase);
		/// <summary>
		/// Holds the objects currently hovered or pressed. Each handler builds the next set in
		/// nextInteractiveObjs_ and swaps the two lists, and the next list is expected to be empty
		/// when a handler starts.
		/// </summary>
		private List<InteractiveObject> currInteractiveObjs_ = new List<InteractiveObject>();
		private List<InteractiveObject> nextInteractiveObjs_ = new List<InteractiveObject>();
		/// <summary>
		/// Objects flagged for removal wait here until clearInteractiveObjLimbo purges them from
		/// the current list at the start of the next handler.
		/// </summary>
		private List<InteractiveObject> interactiveObjsLimbo_ = new List<InteractiveObject>();
		/// <summary>
		/// A point that is moved to the mouse in each viewport's space and tested against that
		/// viewport's broadphase.
		/// </summary>
		internal CollisionShape mouseZone_ = new CollisionPoint(Vector2Util.ZERO);
		
		//Log info
		private bool keepRecords_;
		/// <summary>
		/// Each record type has a head that serves only as the ring's sentinel and an iterator that
		/// points at the last consumed record. Processing always reads iterator.next_, and the
		/// iterator starts at the head.
		/// </summary>
		private KeyRecord keyRecords_ = new KeyRecord();
		private KeyRecord keyRecordsIt_;
		private MoveRecord moveRecords_ = new MoveRecord();
		private MoveRecord moveRecordsIt_;
		private WheelRecord wheelRecords_ = new WheelRecord();
		private WheelRecord wheelRecordsIt_;
		
		//GameObject creation stuff
		private const char LOG_INPUT_DIVIDER = '~';
		/// <summary>
		/// '~' separates records of one type, and '.' separates the key, move and wheel sections of
		/// a log.
		/// </summary>
		private const char LOG_INPUT_TYPE_DIVIDER = '.';
		/// <summary>
		/// Non-null only in live mode, and updateMousePosition samples the hardware mouse only when
		/// it is set.
		/// </summary>
		private GameObject listenerGameObj_;
		
		public InputMgr()
		{
			if(Instance != null)
			{
				throw new Exception("InputMgr must not be intanciated! Use InputMgr.Instance instead.");
			}
			keyRecordsIt_ = keyRecords_;
			moveRecordsIt_ = moveRecords_;
			wheelRecordsIt_ = wheelRecords_;
			keyStates_ = ListUtil.Create<InputState>(KEY_STATE_COUNT, InputState.UP);
			keyStateBuffers_ = ListUtil.Create<List<InputState>>(KEY_STATE_COUNT);
			keyChangedList_ = ListUtil.Create<bool>(KEY_STATE_COUNT, false);
			
			List<int> list;
			
			// The numbers are raw KeyCode values. An action may list several codes, and
			// callActionListeners combines the states of all of them. BACK uses the same code as
			// ESCAPE plus the extra back cell.
			list = actionMap_[InputAction.TILDE];
			list.Add(96);
			
			list = actionMap_[InputAction.TAB];
			list.Add(9);
			
			list = actionMap_[InputAction.CTRL];
			list.Add(306);
			list.Add(305);
			
			list = actionMap_[InputAction.SHIFT];
			list.Add(304);
			list.Add(303);
			
			list = actionMap_[InputAction.BACKSPACE];
			list.Add(8);
			
			list = actionMap_[InputAction.DELETE];
			list.Add(127);
			
			list = actionMap_[InputAction.ENTER];
			list.Add(13);
			list.Add(271);
			
			list = actionMap_[InputAction.SPACE];
			list.Add((int)KeyCode.Space);
			
			list = actionMap_[InputAction.ESCAPE];
			list.Add(27);
			
			list = actionMap_[InputAction.LEFT_MOUSE];
			list.Add(InputMgr.LEFT_CLICK_KEY_CODE);
			
			list = actionMap_[InputAction.RIGHT_MOUSE];
			list.Add(InputMgr.RIGHT_CLICK_KEY_CODE);
			
			list = actionMap_[InputAction.BACK];
			list.Add(27);
			list.Add(BACK_KEY_CODE);
		}
		
		public void init()
		{
			// Defaults to 10 hover ticks, no record keeping and live input.
			init(10, false, null);
		}
		
		public void init(int touchHoverTicks)
		{
			init(touchHoverTicks, false, null);
		}
		
		public void init(int touchHoverTicks, bool keepRecords)
		{
			init(touchHoverTicks, keepRecords, null);
		}
		
		public void init(int touchHoverTicks, bool keepRecords, string data)
		{
			// Screen dimensions are set before any mouse mapping happens. The XML actions are
			// appended after the codes the constructor already put in actionMap_.
			initScreenDims(EngineConstants.Instance.DEFAULT_SCREEN_DIMS);
			
			processActionMap();
			
			if(data == null)
			{
				// In live mode, the new GameObject hosts InputListener, so OnGUI starts feeding
				// records. In replay mode, records are loaded up front, and mouse positions come
				// only from move records because listenerGameObj_ stays null.
				listenerGameObj_ = new GameObject("InputMgrListener", typeof(InputListener));
			}
			else
			{
				importInputLog(data);
			}
			
			// These are queued like any other listener, so they take effect in the first update's
			// addRemoveActionListeners.
			addInputActionListener(InputAction.LEFT_MOUSE, InputState.PRESSED, InputGroup.ALL_GROUPS, handlePressed);
			addInputActionListener(InputAction.LEFT_MOUSE, InputState.DOWN, InputGroup.ALL_GROUPS, handleDown);
			addInputActionListener(InputAction.LEFT_MOUSE, InputState.RELEASED, InputGroup.ALL_GROUPS, handleReleased);
			addInputActionListener(InputAction.LEFT_MOUSE, InputState.UP, InputGroup.ALL_GROUPS, handleUp);
			
			keepRecords_ = keepRecords;
			touchHoverTicks_ = touchHoverTicks;
		}
		
		private void initScreenDims(Math.AABBox defaultWindowDims)
		{
			defaultDims_ = defaultWindowDims;
			initialScreenDims_ = new Vector2(Screen.width, Screen.height);
			
			// The tighter axis sets the scale. For example, with an 800x600 default and a 1600x900
			// screen, x gives 2 and y gives 1.5, so initialScale_ is 1.5.
			float initialScaleX = Screen.width/defaultDims_.width_;
			float initialScaleY = Screen.height/defaultDims_.height_;
			
			initialScale_ = Mathf.Min(initialScaleX, initialScaleY);
			
			mapPositionToDefaultDims(UnityEngine.Input.mousePosition);
		}
		
		private void processActionMap()
		{
			TextAsset res = Resources.Load<TextAsset>("Data/actions");
			
			if(res.text != null)
			{
				XmlDocument xml = new XmlDocument();
	            xml.LoadXml(res.text);
				
				// Reads the name and value attributes of every Action element and passes them to
				// addAction.
				XmlNodeList actions = xml.GetElementsByTagName("Action");
				int count = actions.Count;
				
				for(int i = 0; i < count; i++)
				{
					XmlNode action = actions[i];
					string name = action.Attributes["name"].Value;
					string value = action.Attributes["value"].Value;
					
					addAction(name, value);
				}
			}
		}
		
		public void update(float elapsedTime)
		{
			updateMousePosition();	//Update mouse position
			
			addRemoveActionListeners();		//Add or remove input action listeners
			addRemoveKeyboardListeners();	//Add or remove keyboard input listeners
			addRemoveWheelListeners();		//Add or remove mouse wheel listeners
			
			// Must run before updateKeyStates, so last update's PRESSED or RELEASED is cleared
			// before new states are applied.
			decayKeyStates();				//Advances the state of each key state cell that is to be cleared
			processInput_callKeyboardListeners();	//Processes keyboard input, storing it in the key states table, and calls the relevant keyboard listeners
			updateKeyStates(); 				//Updates all the remaining key states
			// Runs before the action listeners, so handleDown and handleReleased hit-test against
			// this tick's position.
			updateMouse();					//Retrieve mouse position (and mouse state)
			
			callActionListeners();			//Call the relevant action listeners
			callMouseWheelListeners();		//Call the relevant mouse wheel listeners
			
			// Records appended after this point carry the new stamp and are consumed by the next
			// update.
			timeStamp_++;
		}
		
		//------------------------------------ Callback setters methods ------------------------------------\\
		public void addInputActionListener(InputAction action, InputState triggerState, uint inputGroups, Func<InputAction, InputState, bool> callback)
		{
			InputActionListenerInfo<Func<InputAction, InputState, bool>> mInfo =
				new InputActionListenerInfo<Func<InputAction, InputState, bool>>(action, triggerState, inputGroups, true, callback);
			actionListenersDelta_.Add(mInfo);
		}
		
		public void removeInputActionListener(InputAction action, InputState triggerState, uint inputGroups, Func<InputAction, InputState, bool> callback)
		{
			InputActionListenerInfo<Func<InputAction, InputState, bool>> mInfo =
				new InputActionListenerInfo<Func<InputAction, InputState, bool>>(action, triggerState, inputGroups, false, callback);
			actionListenersDelta_.Add(mInfo);
		}
		
		public void addKeyboardInputListener(InputState triggerState, uint inputGroups, Func<int, InputState, bool> callback)
		{
			//Adapt mouse states
			if(triggerState == InputState.PRESSED)
			{
				triggerState = InputState.DOWN;
			}
			else if(triggerState == InputState.RELEASED)
			{
				triggerState = InputState.UP;
			}
				
			InputActionListenerInfo<Func<int, InputState, bool>> mInfo =
				new InputActionListenerInfo<Func<int, InputState, bool>>(null, triggerState, inputGroups, true, callback);
			
			keyboardListenersDelta_.Add(mInfo);
		}
		
		public void removeKeyboardInputListener(InputState triggerState, uint inputGroups, Func<int, InputState, bool> callback)
		{
			//Adapt mouse states
			if(triggerState == InputState.PRESSED)
			{
				triggerState = InputState.DOWN;
			}
			else if(triggerState == InputState.RELEASED)
			{
				triggerState = InputState.UP;
			}
				
			InputActionListenerInfo<Func<int, InputState, bool>> mInfo =
				new InputActionListenerInfo<Func<int, InputState, bool>>(null, triggerState, inputGroups, false, callback);
			
			keyboardListenersDelta_.Add(mInfo);
		}
		
		public void addMouseWheelListener(uint inputGroups, Func<Vector2, bool> callback)
		{
			InputActionListenerInfo<Func<Vector2, bool>> mInfo = 
				new InputActionListenerInfo<Func<Vector2, bool>>(null, null, inputGroups, true, callback);
			
			mouseWheelListenersDelta_.Add(mInfo);
		}
		
		public void removeMouseWheelListener(uint inputGroups, Func<Vector2, bool> callback)
		{
			InputActionListenerInfo<Func<Vector2, bool>> mInfo = 
				new InputActionListenerInfo<Func<Vector2, bool>>(null, null, inputGroups, false, callback);
			
			mouseWheelListenersDelta_.Add(mInfo);
		}
	
		public void addInteractiveObject(InteractiveObject obj)
		{
			// The broadphase is chosen by the object's scene type. Each add takes a new t_ from
			// the static counter, so adding an object again gives it a new index.
			CollisionTree<InteractiveObject> broadphase = interactiveObjs_[obj.sType_.val_];
			
			obj.t_ = InteractiveObject.NextTIndex++;
			broadphase.addObject(obj);
		}
		
		public void removeInteractiveObject(InteractiveObject obj)
		{
			obj.removeFromBroadphase();
		}
		
		internal void flagForRemoval(InteractiveObject obj)
		{
			// Removal is deferred so an object dropped during a callback leaves the current list
			// only when the next handler starts, not in the middle of an iteration.
			interactiveObjsLimbo_.Add(obj);
		}
	
		//---------------------------------------------------------------------------------------------\\
		
		private void addAction(string actionName, string charVal)
		{
			// For example, value "W" becomes "w", which maps to KeyCode.W and is appended to the
			// named action's code list.
			int val = (int)KEYCODES[charVal.ToLower()];
			InputAction action = InputAction.Parse(actionName);
			
			List<int> mList = actionMap_[action];
			
			mList.Add(val);
		}
		
		//---------------------------------------------------------------------------------------------\\
		
		private bool handlePressed(InputAction action, InputState state)
		{ 		
			// Runs on the update where the left button becomes PRESSED.
			clearInteractiveObjLimbo();
			
			//Update potential interactive objects
			gatherInteractiveObjects();
			
			// Objects that were hovered but are no longer under the mouse get onHoverOut before
			// clicks are sent.
			foreach(InteractiveObject obj in currInteractiveObjs_)
			{
				bool isCurr = nextInteractiveObjs_.Contains(obj);
				
				if(!isCurr && obj.onHoverOut_ != null)
				{
					obj.onHoverOut_();
				}
			}
				
			// Clearing and then swapping makes the gathered set current and leaves
			// nextInteractiveObjs_ empty for the next handler.
			currInteractiveObjs_.Clear();
			UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);
			
			// Every gathered object is clicked, in sorted order up to and including the first
			// object that does not propagate.
			foreach(InteractiveObject obj in currInteractiveObjs_)
			{
				if(obj.onClick_ != null)
				{
					obj.onClick_();
				}
			}
				
			
			return true;
		}
		
		private bool handleDown(InputAction action, InputState state)
		{
			// Runs on every update while the button is held DOWN. No new gathering happens here,
			// so an object that the pointer reaches while held is not added. An object the pointer
			// leaves gets onDownOut once and is dropped.
			clearInteractiveObjLimbo();
			
			foreach(InteractiveObject obj in currInteractiveObjs_)
			{
				bool collidesWithMouse = obj.collidesWithMouse(mousePos_);
				if(collidesWithMouse)
				{
					if(obj.onDown_ != null)
					{
						obj.onDown_();
					}
					
					nextInteractiveObjs_.Add(obj);
				}
				else
				{
					if(obj.onDownOut_ != null)
					{
						obj.onDownOut_();
					}
				}
			}
			currInteractiveObjs_.Clear();
			UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);
			
			return true;
		}
		
		private bool handleReleased(InputAction action, InputState state)
		{
			// Works like handleDown on the release update, and it also records the release tick
			// for touch hover timing.
			clearInteractiveObjLimbo();
			
			foreach(InteractiveObject obj in currInteractiveObjs_)
			{
				bool collidesWithMouse = obj.collidesWithMouse(mousePos_);
				if(collidesWithMouse)
				{
					if(obj.onReleased_ != null)
					{
						obj.onReleased_();
					}
					
					nextInteractiveObjs_.Add(obj);
				}
				else
				{
					if(obj.onReleasedOut_ != null)
					{
						obj.onReleasedOut_();
					}
				}
			}
			currInteractiveObjs_.Clear();
			UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);
			
			timeSinceTouch_ = timeStamp_;
			
			return true;
		}
		
		private bool handleUp(InputAction action, InputState state)
		{
			// Runs on every update while the left button is UP, so it acts as the per-frame hover
			// pass.
			clearInteractiveObjLimbo();
			
			// With touch input and 10 hover ticks, a release at tick 100 is followed by gathering
			// at ticks 101 through 110. At tick 111 gathering stops, the next list stays empty,
			// and every remaining object gets onHoverOut. Without touch input, gathering happens
			// every update.
			if(timeStamp_ - timeSinceTouch_ <= touchHoverTicks_ || !EngineConstants.Instance.TOUCH_INPUT)
			{
				gatherInteractiveObjects();
			}
			
			// On touch, the current list only shrinks. Objects that are no longer gathered get
			// onHoverOut and are removed, and newly gathered objects are not added.
			if(EngineConstants.Instance.TOUCH_INPUT)
			{
				int count = currInteractiveObjs_.Count;
				for(int i = 0; i < count;)
				{
					InteractiveObject obj = currInteractiveObjs_[i];
					if(!nextInteractiveObjs_.Contains(obj))
					{
						if(obj.onHoverOut_ != null)
						{
							obj.onHoverOut_();
						}
						
						currInteractiveObjs_.RemoveAt(i);
						count--;
					}
					else
					{
						i++;
					}
				}
			}
			else
			{
				// For mouse input, the gathered set replaces the current one after objects that
				// dropped out get onHoverOut.
				foreach(InteractiveObject obj in currInteractiveObjs_)
				{
					bool isCurr = nextInteractiveObjs_.Contains(obj);
					if(!isCurr)
					{
						if(obj.onHoverOut_ != null)
						{
							obj.onHoverOut_();
						}
					}
				}
				
				UtilFunctions.Swap(ref currInteractiveObjs_, ref nextInteractiveObjs_);
			}
			
			// Each remaining current object gets onHover on every update.
			foreach(InteractiveObject obj in currInteractiveObjs_)
			{
				if(obj.onHover_ != null)
				{
					obj.onHover_();
				}
			}
			
			// On the mouse path, this clears the old current list, which the swap left in next.
			nextInteractiveObjs_.Clear();
			
			return true;
		}
			
		//---------------------------------------------------------------------------------------------\\
		//Clears the currently limbo interactive objs
		//Assumes that any past usage of the
		//nextInteractiveObjs array has been
		//cleared
		private void clearInteractiveObjLimbo()
		{
			foreach(InteractiveObject toRemove in interactiveObjsLimbo_)
			{
				int count = currInteractiveObjs_.Count;
				// Only the first matching occurrence in the current list is removed for each
				// flagged object.
				for(int i = 0; i < count; ++i)
				{
					InteractiveObject obj2 = currInteractiveObjs_[i];
					if(obj2 == toRemove)
					{
						currInteractiveObjs_.RemoveAt(i);
						break;
					}
				}
			}
			
			interactiveObjsLimbo_.Clear();
		}
			
		private void gatherInteractiveObjects()
		{
			bool found = false;
			
			// Viewports are visited from the highest index down. The search stops after the first
			// viewport that yields an object which does not propagate.
			for(int viewportIndex = ViewportType.SIZE.val_ - 1; viewportIndex >= 0; --viewportIndex)
			{
				ViewportType viewport = CustomEnum<ViewportType>.Typecast(viewportIndex);
				
				if(!SceneMgr.Instance.isViewportVisible(viewport))
				{
					continue;
				}
				
				bool inViewport = SceneMgr.Instance.isInsideViewport(mousePos_, viewport);
				if(!inViewport)
				{
					continue;
				}
				
				// The mouse position is converted into this viewport's space before querying the
				// broadphase of the viewport's scene type.
				viewportMousePos_ = SceneMgr.Instance.toViewportSpace(mousePos_, viewport);
				mouseZone_.moveTo(viewportMousePos_);
				
				SceneType sType = viewport.getSceneType();
				CollisionTree<InteractiveObject> broadphase = interactiveObjs_[sType.val_];
				
				broadphase.onCollisions(mouseZone_, this.gatherOnCollision);
				// Objects are sorted with InteractiveObject.CompareInteractiveObjects, and that
				// order decides which objects are taken before the first non-propagating one.
				potentialInterObjs_.Sort(InteractiveObject.CompareInteractiveObjects);
				
				int count = potentialInterObjs_.Count;
				for(int i = 0; i < count; i++)
				{
					InteractiveObject obj = potentialInterObjs_[i];
					nextInteractiveObjs_.Add(obj);
					// The non-propagating object is itself added. It blocks later objects in this
					// viewport and all lower viewports.
					if(!obj.propagate_)
					{
						found = true;
						break;
					}
				}
				
				potentialInterObjs_.Clear();
				if(found)
				{
					break;
				}
			}
		}
		
		private void gatherOnCollision(InteractiveObject obj)
		{
			// An object is kept only if its group bits overlap the active group's flag.
			if((obj.inputGroups_ & activeGroup_.flag_) != 0)
			{
				potentialInterObjs_.Add(obj);
			}
		}
		
		//---------------------------------------------------------------------------------------------\\
		
		private void updateMousePosition()
		{
			if(listenerGameObj_ != null)
			{
				Vector2 newMousePos = mapPositionToDefaultDims(UnityEngine.Input.mousePosition);
				if(newMousePos != mousePos_)
				{
					mousePos_ = newMousePos;
					onMouseMove(mousePos_);
				}
			}
		}
		
		//New mousePos needs to address the following:
		//	- Scale with respect to the initial screen dimensions
		//	- Translate with respect to the initial screen dimensions and the viewport bounds
		private Vector2 mapPositionToDefaultDims(Vector2 mousePos)
		{
			// Continuing the 800x600 default on a 1600x900 screen: scale stays 1.5, the horizontal
			// margin is (1600 - 1200) / 2 = 200 and the vertical margin is 0.
			float currentScale = Screen.height/initialScreenDims_.y;
			float scale = initialScale_ * currentScale;
			
			//Calculate viewport size in terms of the initial width and height
			Vector2 viewportDims = Vector2Util.ZERO;
			viewportDims.y = Screen.height - scale*defaultDims_.height_;
			viewportDims.x = Screen.width - scale*defaultDims_.width_;
			
			viewportDims *= 0.5f;
			
			//Move mouse into Unity 2D space
			mousePos.y = Screen.height - mousePos.y;
			
			//Translate mouse
			mousePos -= viewportDims;
			
			//Scale mouse
			mousePos /= scale;
			
			return mousePos;
		}
		
		/// <summary>
		/// Applies queued requests in order. An add always appends a new entry, so duplicates are
		/// possible. A remove visits every listener with the same callback and state and clears the
		/// requested group bits. An entry is removed only when none of its bits remain.
		/// </summary>
		private void addRemoveActionListeners()
		{
			uint bitmask;
			
			int count = actionListenersDelta_.Count;
			for(int i = 0; i < count; ++i)
			{
				InputActionListenerInfo<Func<InputAction, InputState, bool>> mInfo = actionListenersDelta_[i];
				
				if(mInfo.adding_)
				{
					InputActionListener<Func<InputAction, InputState, bool>> newListener =
						new InputActionListener<Func<InputAction, InputState, bool>>(mInfo.triggerState_, mInfo.callback_, mInfo.inputGroups_);
					List<InputActionListener<Func<InputAction, InputState, bool>>> mList = actionListeners_[mInfo.action_.val_];
					mList.Add(newListener);
				}
				else
				{
					List<InputActionListener<Func<InputAction, InputState, bool>>> mList = actionListeners_[mInfo.action_.val_];
					int mListCount = mList.Count;
					int j = 0;
					while(j < mListCount)
					{
						InputActionListener<Func<InputAction, InputState, bool>> mListener = mList[j];
						if(mListener.callback_ == mInfo.callback_ && mListener.state_ == mInfo.triggerState_)
						{
							// For example, groups 0b011 minus a request of 0b001 leaves 0b010, and
							// the listener stays. A request of 0b111 leaves 0, and the listener is
							// removed.
							bitmask = mListener.groups_ & ~mInfo.inputGroups_;
							if(bitmask == 0)
							{
								mList.RemoveAt(j);
								mListCount--;
								continue;
							}
							else
							{
								mListener.groups_ = bitmask;
							}
						}
						++j;
					}
				}
			}
			actionListenersDelta_.Clear();
		}
		
		private void addRemoveKeyboardListeners()
		{
			uint bitmask;
			
			int count = keyboardListenersDelta_.Count;
			for(int i = 0; i < count; ++i)
			{
				InputActionListenerInfo<Func<int, InputState, bool>> mInfo = keyboardListenersDelta_[i];
				
				if(mInfo.adding_)
				{
					InputActionListener<Func<int, InputState, bool>> newListener =
						new InputActionListener<Func<int, InputState, bool>>(mInfo.triggerState_, mInfo.callback_, mInfo.inputGroups_);
					keyboardListeners_.Add(newListener);
				}
				else
				{
					int mListCount = keyboardListeners_.Count;
					int j = 0;
					while(j < mListCount)
					{
						InputActionListener<Func<int, InputState, bool>> mListener = keyboardListeners_[j];
						if(mListener.callback_ == mInfo.callback_ && mListener.state_ == mInfo.triggerState_)
						{
							bitmask = mListener.groups_ & ~mInfo.inputGroups_;
							if(bitmask == 0)
							{
								keyboardListeners_.RemoveAt(j);
								mListCount--;
								continue;
							}
							else
							{
								mListener.groups_ = bitmask;
							}
						}
						++j;
					}
				}
			}
			keyboardListenersDelta_.Clear();
		}
		
		private void addRemoveWheelListeners()
		{
			uint bitmask;
			
			int count = mouseWheelListenersDelta_.Count;
			for(int i = 0; i < count; ++i)
			{
				InputActionListenerInfo<Func<Vector2, bool>> mInfo = mouseWheelListenersDelta_[i];
				
				if(mInfo.adding_)
				{
					mouseWheelListeners_.Add(new InputActionListener<Func<Vector2, bool>>(mInfo.triggerState_, mInfo.callback_, mInfo.inputGroups_));
				}
				else
				{
					// Walks backwards so RemoveAt does not skip an entry. Matching here uses only
					// the callback, because wheel listeners have no trigger state.
					for(int j = mouseWheelListeners_.Count - 1; j >= 0; --j)
					{
						InputActionListener<Func<Vector2, bool>> mListener = mouseWheelListeners_[j];
						if(mListener.callback_ == mInfo.callback_)
						{
							bitmask = mListener.groups_ & ~mInfo.inputGroups_;
							if(bitmask == 0)
							{
								mouseWheelListeners_.RemoveAt(j);
							}
							else
							{
								mListener.groups_ = bitmask;
							}
						}
					}
				}
			}
			mouseWheelListenersDelta_.Clear();
		}
		
		private void decayKeyStates()
		{
			int count = awaitingCleanup_.Count;
			
			for(int i = 0; i < count; ++i)
			{
				// The count is taken before the loop, so each entry present at the start is popped
				// and decayed exactly once.
				int index = ListUtil.Pop<int>(awaitingCleanup_);
				InputState state = keyStates_[index];
				
				if(state == InputState.PRESSED)
				{
					keyStates_[index] = InputState.DOWN;
				}
				else if(state == InputState.RELEASED)
				{
					keyStates_[index] = InputState.UP;
				}
			}
		}
		
		private void processInput_callKeyboardListeners()
		{
		
			// Consumes every key record stamped with the current tick.
			while(keyRecordsIt_.next_.stamp_ == timeStamp_)
			{
				KeyRecord mKeyRecord = keyRecordsIt_.next_;
				
				int listenerCount = keyboardListeners_.Count;
				
				// Listeners are called newest first. A false return stops the remaining listeners
				// for this record only, and the state is still buffered below.
				for(int j = listenerCount - 1; j >= 0; --j)
				{ 
					InputActionListener<Func<int, InputState, bool>> mListener = keyboardListeners_[j];
					
					if(mListener.state_ == mKeyRecord.state_ && (mListener.groups_ & activeGroup_.flag_) !=0)
					{
						if(!mListener.callback_(mKeyRecord.key_, mListener.state_))
						{
							break;
						}
					}
				
				}
				
				List<InputState> buffer = keyStateBuffers_[mKeyRecord.key_];
				buffer.Add(mKeyRecord.state_);
				keyChangedList_[mKeyRecord.key_] = true;
				
				// When records are kept, the iterator moves onto the record, so the chain stays
				// complete for exportInputLog.
				if(keepRecords_)
				{
					keyRecordsIt_ = mKeyRecord;
				}
				else
				{
					// The iterator does not move here, so the loop reaches the next record only if
					// free() takes this record off the chain.
					mKeyRecord.free(); //More expensive, but this should be enough for memory!
				}
			}
		}
		
		private void updateKeyStates()
		{
			int size = keyChangedList_.Count;
			
			for(int i = 0; i < size; i++)
			{
				if(keyChangedList_[i])
				{
					List<InputState> buffer = keyStateBuffers_[i];
					// For a DOWN then UP buffered in one tick: this update turns UP into PRESSED.
					// The next update first decays PRESSED to DOWN, then takes UP and sets
					// RELEASED. The update after that decays RELEASED to UP.
					InputState bufferState = ListUtil.Shift<InputState>(buffer);
					
					if(buffer.Count == 0) //Check isEmpty()
					{
						keyChangedList_[i] = false;
					}
					
					if(bufferState == InputState.UP)
					{
						InputState prevState = keyStates_[i];
						if(prevState == InputState.DOWN || prevState == InputState.PRESSED)
						{
							keyStates_[i] = InputState.RELEASED;
							
							awaitingCleanup_.Add(i);
						}
						else
						{
							keyStates_[i] = InputState.UP;
						}
					}
					else
					{
						InputState prevState = keyStates_[i];
						if(prevState == InputState.UP || prevState == InputState.RELEASED)
						{
							keyStates_[i] = InputState.PRESSED;
							
							awaitingCleanup_.Add(i);
						}
						else
						{
							keyStates_[i] = InputState.DOWN;
						}
					}
				}
			}
		}
		
		private void updateMouse()
		{
			while(moveRecordsIt_.next_.stamp_ == timeStamp_)
			{
				MoveRecord mRecord = moveRecordsIt_.next_;

				//Check to see whether it's a move out
				if(!mRecord.isMoveOut())
				{
					mousePos_.x = mRecord.posX_;
					mousePos_.y = mRecord.posY_;
				}
				
				if(keepRecords_)
				{
					moveRecordsIt_ = mRecord;
				}
				else
				{
					mRecord.free();
				}
			}
		}
		
		private void callActionListeners()
		{
			for(int actionIndex = 0; actionIndex < InputAction.SIZE.val_; ++actionIndex)
			{
				InputAction action = CustomEnum<InputAction>.Typecast(actionIndex);
				List<int> actionKeys = actionMap_[actionIndex];
				
				int keysCount = actionKeys.Count;
				if(keysCount > 0)
				{
					int keyCode = actionKeys[0];
					// An action's state is the bitwise OR of the val_ of every mapped key's state,
					// cast back to InputState. With a single mapped key, this is just that key's
					// state.
					int actionState = keyStates_[keyCode].val_;
					for(int i = 1; i < keysCount; ++i)
					{
						keyCode = actionKeys[i];
						actionState |= keyStates_[keyCode].val_;
					}
					
					InputState state = CustomEnum<InputState>.Typecast(actionState);
					
					List<InputActionListener<Func<InputAction, InputState, bool>>> listeners = actionListeners_[actionIndex];
					int listenerCount = listeners.Count;
					// Listeners are called newest first and on every update while the state
					// matches, so DOWN and UP listeners fire on every held or idle update. A false
					// return stops the older listeners for this action.
					for(int i = listenerCount - 1; i >= 0; --i)
					{ 
						InputActionListener<Func<InputAction, InputState, bool>> mListener = listeners[i];
						if(mListener.state_ == state && (mListener.groups_ & activeGroup_.flag_) !=0)
						{
							if(!mListener.callback_(action, state))
							{
								break;
							}
						}
					}
				}
			}
		}
		
		//Note that this is the inverse order compared to actionListeners and keyboardListeners
		private void callMouseWheelListeners()
		{
			// Only the last wheel record of the tick keeps its delta.
			while(wheelRecordsIt_.next_.stamp_ == timeStamp_)
			{
				WheelRecord mRecord = wheelRecordsIt_.next_;
				mouseWheelDelta_ = mRecord.ratio_;
				
				if(keepRecords_)
				{
					wheelRecordsIt_ = mRecord;
				}
				else
				{
					mRecord.free();
				}
			}
			
			if(mouseWheelDelta_ != Vector2Util.ZERO)
			{
				int listenerCount = mouseWheelListeners_.Count;
				// Listeners are called newest first, and their return values are ignored, so every
				// listener in the active group is called.
				for(int i = listenerCount - 1; i >= 0; --i)
				{
					InputActionListener<Func<Vector2, bool>> mListener = mouseWheelListeners_[i];
					if((mListener.groups_ & activeGroup_.flag_) !=0)
					{
						mListener.callback_(mouseWheelDelta_);
					}
				}
				
				mouseWheelDelta_ = Vector2Util.ZERO;
			}
		}
		
		public void setInputActionListenerGroup(InputGroup inputGroup)
		{
			// A null group is replaced by NO_GROUP instead of being stored.
			if(inputGroup == null)
			{
				activeGroup_ = InputGroup.NO_GROUP;
				return;
			}
			
			activeGroup_ = inputGroup;
		}
		
		public Vector2 getMousePosition()
		{
			return mousePos_;
		}
		
		public InputState getLeftMouseState()
		{
			return keyStates_[LEFT_CLICK_KEY_CODE];
		}
		
		public InputState getRightMouseState()
		{
			return keyStates_[RIGHT_CLICK_KEY_CODE];
		}
		
		public string exportInputLog()
		{
			// Only records still on the chains are exported. These are all records when
			// keepRecords was set, and otherwise only the ones not yet consumed.
			KeyRecord currKeyRec = keyRecords_.next_;
			MoveRecord currMoveRec = moveRecords_.next_;
			WheelRecord currWheelRec = wheelRecords_.next_;
			
			string data = "";
			
			if(currKeyRec != keyRecords_)
			{
				data += currKeyRec.ToString();
				currKeyRec = currKeyRec.next_;
			}
			while(currKeyRec != keyRecords_)
			{
				data += LOG_INPUT_DIVIDER + currKeyRec.ToString();
				currKeyRec = currKeyRec.next_;
			}
			// The type divider is written even when a section is empty, so the output always has
			// three sections.
			data += LOG_INPUT_TYPE_DIVIDER;
			
			if(currMoveRec != moveRecords_)
			{
				data += currMoveRec.ToString();
				currMoveRec = currMoveRec.next_;
			}
			while(currMoveRec != moveRecords_)
			{
				data += LOG_INPUT_DIVIDER + currMoveRec.ToString();
				currMoveRec = currMoveRec.next_;
			}
			data += LOG_INPUT_TYPE_DIVIDER;
			
			if(currWheelRec != wheelRecords_)
			{
				data += currWheelRec.ToString();
				currWheelRec = currWheelRec.next_;
			}
			while(currWheelRec != wheelRecords_)
			{
				data += LOG_INPUT_DIVIDER + currWheelRec.ToString();
				currWheelRec = currWheelRec.next_;
			}
			
			return data;
		}
		
		private void importInputLog(string data)
		{
			// Expects three '.'-separated sections in the order key, move, wheel. An empty section
			// still splits into one element, an empty string, which is passed to FromString.
			string[] inputTypes = data.Split(LOG_INPUT_TYPE_DIVIDER);
			string keyData = inputTypes[0];
			string moveData = inputTypes[1];
			string wheelData = inputTypes[2];
			
			string[] keyEvents = keyData.Split(LOG_INPUT_DIVIDER);
			int count = keyEvents.Length;
			for(int i = 0; i < count; ++i)
			{
				string keyEvent = keyEvents[i];
				KeyRecord record = KeyRecord.FromString(keyEvent);
				keyRecords_.addBefore(record);
			}
			
			string[] moveEvents = moveData.Split(LOG_INPUT_DIVIDER);
			count = moveEvents.Length;
			for(int i = 0; i < count; ++i)
			{
				string moveEvent = moveEvents[i];
				MoveRecord record = MoveRecord.FromString(moveEvent);
				moveRecords_.addBefore(record);
			}
			
			string[] wheelEvents = wheelData.Split(LOG_INPUT_DIVIDER);
			count = wheelEvents.Length;
			for(int i = 0; i < count; ++i)
			{
				string wheelEvent = wheelEvents[i];
				WheelRecord record = WheelRecord.FromString(wheelEvent);
				wheelRecords_.addBefore(record);
			}
		}
	}
}
