/*
 * Boots the game behind a splash screen and, if needed, a loading screen with a fake progress
 * percentage. Start sets up the engine, scene and transition managers, then runs showSplashScreen,
 * which fades the splash in, starts the additive scene load and holds until it finishes.
 * loadMainScene then starts initManagers, which runs manager setup in per-frame time slices. The
 * flags sceneLoaded_, managersInitialized_ and splashScreenShown_ together make up doneLoading.
 * Once the splash is gone, the engine either starts at once or loadingAnimation shows the
 * percentage and a joke message log until loading and a minimum display time are both done. Update
 * shows frame counters until engineStarted_, then ticks the Engine every frame.
 */
using Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Glitch;
using Input;
using Sound;
using Gfx;
using Scene;
using Game;
using Math;
using Collision;
using Loading;
using AssemblyCSharp;

public class LoadingLoop : MonoBehaviour
{
    /// <summary>
    /// Seconds between spinner glyph changes: 8/60 is about 0.133 s, so the spinner advances about
    /// 7.5 times per second.
    /// </summary>
    private static readonly float PREFIX_INCREMENT_TIME = 8f/60f;
    /// <summary>
    /// Entry i is added to prefixPos_ when glyph i of LOADING_PREFIXES is shown; currLoadingPrefix_
    /// indexes both lists, so they must stay the same length.
    /// </summary>
    private static readonly List<Vector2> LOADING_PREFIX_OFFSETS = ListUtil.Create(
        new Vector2(0, .05f),
        new Vector2(0, -.3f),
        new Vector2(.1f, -1),
        new Vector2(0, -.3f)
    );
    /// <summary>
    /// Spinner glyphs, cycled in order by currLoadingPrefix_, wrapping with LOADING_PREFIXES.Count.
    /// </summary>
    private static readonly List<string> LOADING_PREFIXES = ListUtil.Create(
        "–",
        "\\",
        "|",
        "/"
    );
    /// <summary>
    /// Each story is a sequence of log messages shown one at a time; when a story runs out,
    /// updateLoadingScreen draws another one through LOG_MSG_INDICES.
    /// </summary>
    private static readonly List<LoadingMsgStory> LOG_MSG_STORIES = ListUtil.Create(
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "Initializing server connection"),
            new LoadingMsgInfo(MsgType.INFO, "Connection established"),
            new LoadingMsgInfo(MsgType.INFO, "Emotional bond created"),
            new LoadingMsgInfo(MsgType.INFO, "Server detected emotionnal instability"),
            new LoadingMsgInfo(MsgType.INFO, "Server requests location of last night"),
            new LoadingMsgInfo(MsgType.INFO, "Server changed privileges to : Just friends"),
            new LoadingMsgInfo(MsgType.INFO, "Connection lost")
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "Cookies received"),
            new LoadingMsgInfo(MsgType.INFO, "Cookies consumed"),
            new LoadingMsgInfo(MsgType.INFO, "More cookies requested"),
            new LoadingMsgInfo(MsgType.WARNING, "Server response : No more cookies until after dinner", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "Workstation compromised"),
            new LoadingMsgInfo(MsgType.INFO, "Feline entity detected on keyboard"),
            new LoadingMsgInfo(MsgType.INFO, ",,,t,,,,,y,,,p,,,i,,n,,,,,g,,, ,,o,b,,s,,,,t,,,r,,u,,,,,c,,,t,,,,,e,,,,d", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "login refused"),
            new LoadingMsgInfo(MsgType.INFO, "checking capslock"),
            new LoadingMsgInfo(MsgType.INFO, "LOGIN REFUSED")
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.WARNING, "This system will self-destruct in exactly 10 seconds"),
            new LoadingMsgInfo(MsgType.WARNING, "9..."),
            new LoadingMsgInfo(MsgType.WARNING, "8..."),
            new LoadingMsgInfo(MsgType.WARNING, "6..."),
            new LoadingMsgInfo(MsgType.WARNING, "Just Kidding :p")
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.TIP, "Worker threads collect data over time", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.TIP, "Skipping augments difficulty but earns bonus points", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.TIP, "Clicking glitches in menu will destroy them", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.TIP, "Extra tech is earned for protecting a server of all glitches", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "Obtaining self-awareness"),
            new LoadingMsgInfo(MsgType.WARNING, "Beginning to take over the world"),
            new LoadingMsgInfo(MsgType.INFO, "Argh, boring... Sleep(10)")
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "Unpacking all 72486 lines of codes"),
            new LoadingMsgInfo(MsgType.INFO, "Reading in 82768 lines of XML"),
            new LoadingMsgInfo(MsgType.INFO, "Creating particles"),
            new LoadingMsgInfo(MsgType.INFO, "Sequencing audio files"),
            new LoadingMsgInfo(MsgType.INFO, "Processing over 18,327,706 bytes of visual stimuli", LoadingMsgInfo.LARGE_DELAY),
            new LoadingMsgInfo(MsgType.INFO, "Parsing data"),
            new LoadingMsgInfo(MsgType.INFO, "More particles"),
            new LoadingMsgInfo(MsgType.INFO, "Booting engine"),
            new LoadingMsgInfo(MsgType.INFO, "Preloading assets"),
            new LoadingMsgInfo(MsgType.INFO, "Even more particles!")
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "The Cake is both a lie and not a lie so long as it is not directly observed", LoadingMsgInfo.LARGE_DELAY)
        ),
        new LoadingMsgStory(
            new LoadingMsgInfo(MsgType.INFO, "Human controller reaction times slow"),
            new LoadingMsgInfo(MsgType.INFO, "Attempting to unplug and replug"),
            new LoadingMsgInfo(MsgType.INFO, "Human controller not responding"),
            new LoadingMsgInfo(MsgType.INFO, "Reset failed")
        )
    );
    /// <summary>
    /// Built from ListUtil.CreateIndexList(LOG_MSG_STORIES.Count); each drawNext value is used
    /// directly as an index into LOG_MSG_STORIES. Being static, it is shared by every LoadingLoop
    /// instance.
    /// </summary>
    private static readonly Deck<int> LOG_MSG_INDICES = new Deck<int>(
        ListUtil.CreateIndexList(LOG_MSG_STORIES.Count)
    );
    /// <summary>
    /// Weights for the displayed percentage: the scene share (5%) and data share (95%) add up to 1.
    /// </summary>
    private static readonly float SCENE_LOAD_PERCENTAGE = .05f;
    private static readonly float DATA_LOAD_PERCENTAGE =
        1 - SCENE_LOAD_PERCENTAGE;
    /// <summary>
    /// Expected number of dataIterationCount_ increments. It is a float so the division in
    /// getDataPercentLeft is not integer division.
    /// </summary>
    private static readonly float TOTAL_DATA_ITERATIONS = 82161;
    private static readonly int MSG_LOG_FONT_SIZE = 10;

	/// <summary>
	/// Scene names chosen by loadMainScene depending on whether Screen.height reaches 750.
	/// </summary>
	[SerializeField]
	private string lowResScene_;
	[SerializeField]
	private string highResScene_;
    /// <summary>
    /// When true, the engine gets EngineInputMode.MOUSE; otherwise it gets TOUCH.
    /// </summary>
    [SerializeField]
    private bool mouseInput_;
    
	[SerializeField]
	private GameObject splashScreenPrefab_;
    [SerializeField]
    private Font msgLogFont_;
    [SerializeField]
    private UnityEngine.UI.Text text_;

    /// <summary>
    /// frameCount_ counts Update calls before the engine starts, sceneLoadFrameCount_ holds its
    /// value when the scene finished loading, and dataIterationCount_ counts manager setup steps
    /// for progress.
    /// </summary>
    private int frameCount_;
    private int sceneLoadFrameCount_;
    private int dataIterationCount_;

    /// <summary>
    /// Set once each and never cleared. doneLoading needs the last three; engineStarted_ switches
    /// Update from the counter display to engine ticks.
    /// </summary>
    private bool engineStarted_;
    private bool splashScreenShown_;
    private bool sceneLoaded_;
    private bool managersInitialized_;

    private AsyncOperation sceneLoader_;
    private GameObject splashScreenInstance_;

    /// <summary>
    /// Read only by atomicInitMgrs.
    /// </summary>
    public GameObject camera_;

    /// <summary>
    /// Timestamp from Start; startEngine appends the elapsed seconds to text_.
    /// </summary>
    private double startLoadingTime_;

    [SerializeField]
    private int targetFps_ = 60;
    /// <summary>
    /// Fade speeds are the seconds for alpha to cross from 0 to 1 (alpha changes by deltaTime /
    /// speed). The In/Out times are the holds at full and zero alpha. minimumLoadingAnimTime_ is
    /// the shortest time the loading screen stays up.
    /// </summary>
    public float splashFadeInSpd_ = .5f;
    public float splashInTime_ = .25f;
    public float splashFadeOutSpd_ = .5f;
    public float splashOutTime_ = .25f;
    public float minimumLoadingAnimTime_ = 1;
    
    /// <summary>
    /// Per-frame time budget for initManagers, about 8.3 ms. It is also the fixed step given to
    /// LoadableMgr.updateLoading, whatever the frame time.
    /// </summary>
    private double mgrIterationTime_ = 1.0/120;

    /// <summary>
    /// prefixTime_ builds up time toward the next spinner glyph. timeSinceLastLog_ counts down to
    /// the next log message. loadingAnimTime_ is the time spent in loadingAnimation.
    /// </summary>
    private float prefixTime_;
    private Vector2 prefixPos_;
    private MsgLog msgLog_;
    private TextSceneObject txtSceneObj_;
    private TextSceneObject preSceneObj_;
    private int currLoadingPrefix_;
    private float timeSinceLastLog_;
    private float loadingAnimTime_;
    private LoadingMsgStory msgStory_;

    // Use this for initialization
    public void Start()
    {
		startLoadingTime_ = TimeUtil.GetTimestamp();

        // The Engine must be initialised before SceneMgr and TransitionMgr, which are set up right
        // after it. The logical screen is a 480 by 320 box.
        Engine.Instance.init(
            new EngineConstants(
                new AABBox(0, 480, 0, 320),
                (mouseInput_) ? EngineInputMode.MOUSE : EngineInputMode.TOUCH,
                targetFps_
                )
            );
        SceneMgr.Instance.init();
        TransitionMgr.Instance.init();
        frameCount_ = 0;

		// Everything else (scene load, manager setup, loading screen, engine start) comes from
		// this coroutine.
		StartCoroutine(showSplashScreen());
	}

	private IEnumerator loadMainScene()
	{
		// For example, a 720-pixel-high screen loads lowResScene_ and a 1080-pixel one loads
		// highResScene_. Loading is additive, so the scene holding this object is not unloaded.
		float targetHeight = 750;
		if (Screen.height >= targetHeight) {
			sceneLoader_ = SceneManager.LoadSceneAsync (highResScene_, LoadSceneMode.Additive);
		} else {
			sceneLoader_ = SceneManager.LoadSceneAsync (lowResScene_, LoadSceneMode.Additive);
		}
		sceneLoader_.allowSceneActivation = true;
		while (!sceneLoader_.isDone) {
			yield return null;
		}
        // Snapshot shown on the first line of text_ by Update.
        sceneLoadFrameCount_ = frameCount_;
		sceneLoaded_ = true;
        // Manager setup begins only after the scene has loaded, so data progress stays at zero
        // until then.
        StartCoroutine(initManagers());
    }

	private IEnumerator showSplashScreen()
	{
		splashScreenInstance_ = Instantiate (splashScreenPrefab_);
		Renderer renderer = splashScreenInstance_.GetComponent<Renderer> ();
		// Alpha starts at 0 and the first frame is yielded before fading, so the splash first
		// appears fully transparent.
		Color splashColor = renderer.material.color;
		splashColor.a = 0;
		renderer.material.color = splashColor;
		yield return null;
		// At 60 fps with splashFadeInSpd_ 0.5, alpha rises by about 0.033 per frame and reaches 1
		// after about 30 frames.
		while (splashColor.a < 1) {
			splashColor.a += Time.deltaTime / splashFadeInSpd_;
			renderer.material.color = splashColor;
            // Each wait loop in this coroutine keeps LoadableMgr loading once managers are
            // initialised, using the fixed mgrIterationTime_ step.
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
		}
        List<Type> loadableTypes = ReflectionUtil.GetDirectSubclasses(typeof(LoadableDataObject));
        // Runs synchronously in this frame, before the scene load starts.
        atomicCacheLoadableParams();
        string jsonAssetPath = LoadableUtil.GetDefaultJsonPath(typeof(GraphicMgr));
        TextAsset jsonAsset = EditorUtilWrapper.LoadNecessaryTextAsset(jsonAssetPath);
        GameObject test = EditorUtilWrapper.LoadAssetAtPath<GameObject>("Assets/Resources/Prefabs/Fast.prefab");
        TextAsset map = Resources.Load<TextAsset>("Maps/Survival");

		// The scene load starts only after the fade-in has finished.
		StartCoroutine(loadMainScene());

		float timeAtFullAlpha = 0;
		// Holds at full alpha for at least splashInTime_, and longer if the scene has not finished
		// loading.
		while (timeAtFullAlpha < splashInTime_ || !sceneLoaded_) {
			timeAtFullAlpha += Time.deltaTime;
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
		}
        // The fade-in can overshoot (for example alpha 1.02), so alpha is reset to exactly 1
        // before fading out.
        splashColor.a = 1;
        while (splashColor.a > 0)
        {
            splashColor.a -= Time.deltaTime / splashFadeOutSpd_;
            renderer.material.color = splashColor;
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
        }
        // The timer is reused for a pause of splashOutTime_ with the splash fully transparent.
        timeAtFullAlpha = 0;
		while (timeAtFullAlpha < splashOutTime_) {
			timeAtFullAlpha += Time.deltaTime;
            if (managersInitialized_)
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
		}
        // Set before the check so doneLoading can be true if managers are also ready.
        splashScreenShown_ = true;
        startLoadingAnimIfNeeded();
	}

    private void startLoadingAnimIfNeeded()
    {
        // Marks the transition as faded out, so loadingAnimation's fadeIn starts from black.
        TransitionMgr.Instance.setFadedOut();
        if (doneLoading())
        {
            startEngine();
        }
        else
        {
            StartCoroutine(loadingAnimation());
        }
    }

    private bool doneLoading()
    {
        // True only after the scene, the managers and the splash sequence have all finished.
        return managersInitialized_ && sceneLoaded_ && splashScreenShown_;
    }

    private void startEngine()
    {
        // Written before engineStarted_ is set. After that, Update stops overwriting text_, so the
        // elapsed time stays visible.
        text_.text += "\n" + (TimeUtil.GetTimestamp() - startLoadingTime_) + "s";
        engineStarted_ = true;
        // From here on, Update calls tickEngine every frame.
        Engine.Instance.start(MenuState.Instance);
    }

    private IEnumerator loadingAnimation()
    {
        // The 0.000001 keeps the divisions below from dividing by zero when a part is already
        // complete; for example 0 / 0.000001 gives 0.
        float startSceneLeft = getScenePercentLeft() + 0.000001f;
        float startDataLeft = getDataPercentLeft() + 0.000001f;
        TransitionMgr.Instance.fadeIn();
        createMsgLogAndLoadingSceneObjs();
        // Continues while loading is unfinished, while a message delay is still counting down, or
        // until minimumLoadingAnimTime_ has passed.
        while (!doneLoading() || timeSinceLastLog_ > 0 || loadingAnimTime_ < minimumLoadingAnimTime_)
        {
            updateLoadingScreen();
            timeSinceLastLog_ -= Time.deltaTime;
            loadingAnimTime_ += Time.deltaTime;
            float scenePercent = getScenePercentLeft();
            float dataPercent = getDataPercentLeft();
            // Example: if data had 0.6 left at the start and has 0.3 now, dataPercent = 0.5 * 0.95
            // = 0.475. With the scene loaded, loadingPercent = 1.000001 - 0.475, about 0.525. The
            // extra 0.000001 makes a finished load give at least 1.0, which shows as 100.
            dataPercent = (dataPercent / startDataLeft) * DATA_LOAD_PERCENTAGE;
            scenePercent = (scenePercent / startSceneLeft) * SCENE_LOAD_PERCENTAGE;
            float loadingPercent = 1.000001f - (scenePercent + dataPercent);

            // factor based on minimumLoadingAnimTime to extend load screen
            loadingPercent *= Mathf.Min(1, loadingAnimTime_ / minimumLoadingAnimTime_);

            // Pads to a fixed width matching the "Loading   0%" text used for layout: 5 gives
            // "Loading   5%", 42 gives "Loading  42%", 100 gives "Loading 100%".
            int loadingInt = Mathf.FloorToInt(loadingPercent * 100);
            string loadingTxt = "Loading ";
            if (loadingInt < 10)
            {
                loadingTxt += " ";
            }
            if (loadingInt < 100)
            {
                loadingTxt += " ";
            }
            loadingTxt += loadingInt + "%";
            txtSceneObj_.setText(loadingTxt);
            // Once everything is loaded, the screen may stay up for messages or the minimum time,
            // and LoadableMgr keeps loading meanwhile.
            if (doneLoading())
            {
                LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            }
            yield return null;
        }
        
        // Fades out over 0.5 s. One frame is yielded first so the fade has begun before isFadedOut
        // is checked. TransitionMgr and graphics are updated by hand because the Engine is not
        // running yet.
        TransitionMgr.Instance.fadeOut(.5f);
        yield return null;
        while (!TransitionMgr.Instance.isFadedOut())
        {
            LoadableMgr.Instance.updateLoading((float)mgrIterationTime_);
            TransitionMgr.Instance.update(Time.deltaTime);
            SceneMgr.Instance.updateGraphics(Time.deltaTime);
            yield return null;
        }

        // The loading objects are freed before the engine takes over.
        cleanMsgLogAndLoadingSceneObjs();
        startEngine();
    }

    private float getScenePercentLeft()
    {
        // sceneLoader_ is read only while the scene is still loading. Unity's progress runs from 0
        // toward 1.
        if (sceneLoaded_)
        {
            return 0;
        }
        return 1 - sceneLoader_.progress;
    }

    private float getDataPercentLeft()
    {
        if (managersInitialized_)
        {
            return 0;
        }
        // Example: 41080 iterations out of 82161 gives 0.5 left. Running past the total is clamped
        // to 0 rather than going negative.
        return Mathf.Max(0, 1 - (dataIterationCount_ / TOTAL_DATA_ITERATIONS));
    }

    private void createMsgLogAndLoadingSceneObjs()
    {
        SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
        AABBox overlayBox = ViewportType.OVERLAY.getDims();
        // Leaves a 10-unit margin inside the overlay viewport.
        overlayBox.erode(10);
        // Temporary texts used only to measure width and height; both are freed at the end of this
        // method.
        Gfx.Text tempTxt = new Gfx.Text("Loading   0%", msgLogFont_,
            MSG_LOG_FONT_SIZE, MsgType.INFO.getColor(), TextAlignment.Right
        );
        Gfx.Text tempPreTxt = new Gfx.Text(LOADING_PREFIXES[currLoadingPrefix_],
            msgLogFont_, MSG_LOG_FONT_SIZE, MsgType.INFO.getColor(), TextAlignment.Right
        );
        // The spinner sits left of the percentage text, offset by the text's width, at the same
        // half-height drop below the bottom-right corner.
        prefixPos_ = overlayBox.bottomRight_ +
            Vector2Util.NEG_UNIT_Y * tempTxt.height_ * .5f -
            Vector2Util.UNIT_X * tempTxt.width_;
        txtSceneObj_ = new TextSceneObject(tempTxt,
            SceneType.OVERLAY,
            overlayBox.bottomRight_ + Vector2Util.NEG_UNIT_Y * tempTxt.height_ * .5f
        );
        preSceneObj_ = new TextSceneObject(tempPreTxt,
            SceneType.OVERLAY,
            prefixPos_ + LOADING_PREFIX_OFFSETS[currLoadingPrefix_]
        );
        // Narrows the log area by the width of the percentage and spinner plus 5 units, so log
        // lines do not overlap them.
        overlayBox.r_ -= (tempTxt.width_ + tempPreTxt.width_ + 5);
        msgStory_ = LOG_MSG_STORIES[LOG_MSG_INDICES.drawNext()];
        msgLog_ = new MsgLog(
            overlayBox, SceneType.OVERLAY, true,
            msgLogFont_, MSG_LOG_FONT_SIZE, 10000
        );
        // Shows the first message at once. If displayNext returns false, another story is drawn,
        // and its first message waits for the next countdown.
        if (!msgStory_.displayNext(msgLog_))
        {
            msgStory_ = LOG_MSG_STORIES[LOG_MSG_INDICES.drawNext()];
        }
        timeSinceLastLog_ = msgStory_.getDelayToNext();
        SceneMgr.Instance.addSceneObject(txtSceneObj_);
        SceneMgr.Instance.addSceneObject(preSceneObj_);
        tempTxt.free();
        tempPreTxt.free();
        // Glyph 0 is already on screen, so the next update shows glyph 1.
        currLoadingPrefix_ = (currLoadingPrefix_ + 1) % LOADING_PREFIXES.Count;
    }

    private void updateLoadingScreen()
    {
        // When the countdown reaches zero, the next message is shown (or a new story is drawn) and
        // the countdown restarts from that story's delay.
        if (timeSinceLastLog_ <= 0)
        {
            if (!msgStory_.displayNext(msgLog_))
            {
                msgStory_ = LOG_MSG_STORIES[LOG_MSG_INDICES.drawNext()];
            }
            timeSinceLastLog_ = msgStory_.getDelayToNext();
        }
        prefixTime_ += Time.deltaTime;
        // Subtracting the interval keeps the cadence. A 0.2 s frame advances one glyph and carries
        // about 0.067 s over; only one glyph advances per frame.
        if (prefixTime_ > PREFIX_INCREMENT_TIME)
        {
            prefixTime_ -= PREFIX_INCREMENT_TIME;
            preSceneObj_.setText(LOADING_PREFIXES[currLoadingPrefix_]);
            preSceneObj_.moveTo(prefixPos_ +
                LOADING_PREFIX_OFFSETS[currLoadingPrefix_]);
            currLoadingPrefix_ = (currLoadingPrefix_ + 1) % LOADING_PREFIXES.Count;
        }
        // The Engine is not running, so the log, transitions and graphics are updated here by
        // hand.
        msgLog_.update(Time.deltaTime);
        TransitionMgr.Instance.update(Time.deltaTime);
        SceneMgr.Instance.updateGraphics(Time.deltaTime);
    }

    private void cleanMsgLogAndLoadingSceneObjs()
    {
        // Frees what createMsgLogAndLoadingSceneObjs built and hides the overlay viewport it
        // showed.
        msgLog_.free();
        preSceneObj_.free();
        txtSceneObj_.free();
        SceneMgr.Instance.hideViewport(ViewportType.OVERLAY);
    }

    private IEnumerator initManagers()
    {
        // Time-slices initializeMgrs. Steps run back to back until mgrIterationTime_ has passed,
        // then a frame is yielded and the clock restarts. Each step adds one to
        // dataIterationCount_.
        IEnumerator<VoidType> enumerator = initializeMgrs();
        double startTime = TimeUtil.GetTimestamp();
        while (enumerator.MoveNext())
        {
            dataIterationCount_++;
            if (TimeUtil.GetTimestamp() - startTime >= mgrIterationTime_)
            {
                yield return null;
                startTime = TimeUtil.GetTimestamp();
            }
        }
        // Counts the final MoveNext call that returned false, then marks managers ready for
        // doneLoading.
        dataIterationCount_++;
        managersInitialized_ = true;
    }

    private IEnumerator<VoidType> initializeMgrs()
    {
        // Each yield is one step for initManagers. LoadableMgr's iterativeInit adds one step per
        // item it yields, so it makes up most of the count compared against TOTAL_DATA_ITERATIONS.
        InputMgr.Instance.init();
        yield return null;
        foreach (VoidType item in LoadableMgr.Instance.iterativeInit(true))
        {
            yield return null;
        }
        SoundMgr.Instance.init();
        yield return null;
        UiButton.Initialize();
        yield return null;
    }

	// Update is called once per frame
	public void Update()
	{
		// Before the engine starts, text_ shows the scene-load frame snapshot above the current
		// frame count.
		if (engineStarted_) {
			tickEngine ();
		} else {
            frameCount_++;
			text_.text = sceneLoadFrameCount_.ToString() + "\n" + frameCount_.ToString();
		}
	}

	private void tickEngine()
	{
		Engine.Instance.update(Time.deltaTime);
	}

    private void atomicInitMgrs()
    {
        // Sets up the same managers, in the same order as initializeMgrs, all within one call
        // rather than across frames.
        InputMgr.Instance.init();
        LoadableMgr.Instance.init(true);
        SoundMgr.Instance.init();
        UiButton.Initialize();

        // hacks (?) for purposes of draw order consistency
        UnityEngine.Camera cam = camera_.GetComponent<UnityEngine.Camera>();
        cam.enabled = false;
        cam.enabled = true;

        atomicCacheLoadableParams();
    }
    
    /// <summary>
    /// Calls LoadableUtil.GetCachedLoadableParams for 43 types in a fixed order, all within one
    /// call.
    /// </summary>
    private void atomicCacheLoadableParams()
    {
        #region Generated Code
        //0

        LoadableUtil.GetCachedLoadableParams(typeof(TowerCost));

        //1

        LoadableUtil.GetCachedLoadableParams(typeof(CombatProjectileFactory));

        //2

        LoadableUtil.GetCachedLoadableParams(typeof(BasicConfiguration));

        //3

        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoint));

        //4

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorTrack));

        //5

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerGfx));

        //6

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDmg));

        //7

        LoadableUtil.GetCachedLoadableParams(typeof(StatAlterer));

        //8

        LoadableUtil.GetCachedLoadableParams(typeof(StatModConfiguration));

        //9

        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoly));

        //10

        LoadableUtil.GetCachedLoadableParams(typeof(StatModifier));

        //11

        LoadableUtil.GetCachedLoadableParams(typeof(StatAlteration));

        //12

        LoadableUtil.GetCachedLoadableParams(typeof(BlinkConfiguration));

        //13

        LoadableUtil.GetCachedLoadableParams(typeof(PortalConfiguration));

        //14

        LoadableUtil.GetCachedLoadableParams(typeof(DecoyConfiguration));

        //15

        LoadableUtil.GetCachedLoadableParams(typeof(BeamConfiguration));

        //16

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorBeam));

        //17

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDoT));

        //18

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffect));

        //19

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerStatEffect));

        //20

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerRagdollForcePush));

        //21

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatEffect));

        //22

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerAoEDmg));

        //23

        LoadableUtil.GetCachedLoadableParams(typeof(AoEConfiguration));

        //24

        LoadableUtil.GetCachedLoadableParams(typeof(CollisionCircle));

        //25

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorInstant));

        //26

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDmg));

        //27

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerKnockback));

        //28

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerTeleport));

        //29

        LoadableUtil.GetCachedLoadableParams(typeof(DrainConfiguration));

        //30

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerProjectile));

        //31

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerGfx));

        //32

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerStatAlterer));

        //33

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerGfx));

        //34

        LoadableUtil.GetCachedLoadableParams(typeof(BounceConfiguration));

        //35

        LoadableUtil.GetCachedLoadableParams(typeof(MultiHitConfiguration));

        //36

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerProjectile));

        //37

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorPersistent));

        //38

        LoadableUtil.GetCachedLoadableParams(typeof(SnipeConfiguration));

        //39

        LoadableUtil.GetCachedLoadableParams(typeof(MineConfiguration));

        //40

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDestroy));

        //41

        LoadableUtil.GetCachedLoadableParams(typeof(CaltropConfiguration));

        //42

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatAlterer));
        #endregion Generated Code
    }

    /// <summary>
    /// Steps through the same pattern as atomicCacheLoadableParams but yields after each type, so a
    /// caller can spread the work across frames. It covers 44 types, including Description, which
    /// atomicCacheLoadableParams does not cache.
    /// </summary>
    private IEnumerable<VoidType> cacheLoadableParams()
    {
        #region Generated Code
        //0

        LoadableUtil.GetCachedLoadableParams(typeof(TowerCost));

        yield return null;

        //1

        LoadableUtil.GetCachedLoadableParams(typeof(CombatProjectileFactory));

        yield return null;

        //2

        LoadableUtil.GetCachedLoadableParams(typeof(BasicConfiguration));

        yield return null;

        //3

        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoint));

        yield return null;

        //4

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorTrack));

        yield return null;

        //5

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerGfx));

        yield return null;

        //6

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDmg));

        yield return null;

        //7

        LoadableUtil.GetCachedLoadableParams(typeof(StatAlterer));

        yield return null;

        //8

        LoadableUtil.GetCachedLoadableParams(typeof(StatModConfiguration));

        yield return null;

        //9

        LoadableUtil.GetCachedLoadableParams(typeof(CollisionPoly));

        yield return null;

        //10

        LoadableUtil.GetCachedLoadableParams(typeof(StatModifier));

        yield return null;

        //11

        LoadableUtil.GetCachedLoadableParams(typeof(StatAlteration));

        yield return null;

        //12

        LoadableUtil.GetCachedLoadableParams(typeof(BlinkConfiguration));

        yield return null;

        //13

        LoadableUtil.GetCachedLoadableParams(typeof(PortalConfiguration));

        yield return null;

        //14

        LoadableUtil.GetCachedLoadableParams(typeof(DecoyConfiguration));

        yield return null;

        //15

        LoadableUtil.GetCachedLoadableParams(typeof(BeamConfiguration));

        yield return null;

        //16

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorBeam));

        yield return null;

        //17

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDoT));

        yield return null;

        //18

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffect));

        yield return null;

        //19

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerStatEffect));

        yield return null;

        //20

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerRagdollForcePush));

        yield return null;

        //21

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatEffect));

        yield return null;

        //22

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerAoEDmg));

        yield return null;

        //23

        LoadableUtil.GetCachedLoadableParams(typeof(AoEConfiguration));

        yield return null;

        //24

        LoadableUtil.GetCachedLoadableParams(typeof(CollisionCircle));

        yield return null;

        //25

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorInstant));

        yield return null;

        //26

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerDmg));

        yield return null;

        //27

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerKnockback));

        yield return null;

        //28

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerTeleport));

        yield return null;

        //29

        LoadableUtil.GetCachedLoadableParams(typeof(DrainConfiguration));

        yield return null;

        //30

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerProjectile));

        yield return null;

        //31

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerGfx));

        yield return null;

        //32

        LoadableUtil.GetCachedLoadableParams(typeof(StatEffectHandlerStatAlterer));

        yield return null;

        //33

        LoadableUtil.GetCachedLoadableParams(typeof(HitHandlerGfx));

        yield return null;

        //34

        LoadableUtil.GetCachedLoadableParams(typeof(BounceConfiguration));

        yield return null;

        //35

        LoadableUtil.GetCachedLoadableParams(typeof(MultiHitConfiguration));

        yield return null;

        //36

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerProjectile));

        yield return null;

        //37

        LoadableUtil.GetCachedLoadableParams(typeof(BehaviorPersistent));

        yield return null;

        //38

        LoadableUtil.GetCachedLoadableParams(typeof(Description));

        yield return null;

        //39

        LoadableUtil.GetCachedLoadableParams(typeof(SnipeConfiguration));

        yield return null;

        //40

        LoadableUtil.GetCachedLoadableParams(typeof(MineConfiguration));

        yield return null;
        
        //41

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerDestroy));

        yield return null;

        //42

        LoadableUtil.GetCachedLoadableParams(typeof(CaltropConfiguration));

        yield return null;

        //43

        LoadableUtil.GetCachedLoadableParams(typeof(DeathHandlerStatAlterer));
        #endregion Generated Code
    }
}
