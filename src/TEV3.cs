using Cinemachine;
using NewOutline;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;

public class TEV3 : MonoBehaviour // TaskEvent основной
{
    /// <summary>
    /// Set once CreateHDRPOutline has added or collected the target outlines, so a second trigger
    /// entry reuses them; DeleteHDRPOutline clears it.
    /// </summary>
    private bool HDRPOutlined;

    private int outlineLayer;

    public List<GameObject> outlinedObjects;

    private OutlineColorHandler outlineColorHandler;

    /// <summary>
    /// Every Outline this step shows, hides and recolors, whether it was added here or found
    /// already on a target.
    /// </summary>
    private List<NewOutline.Outline> linkedOutlines = new List<NewOutline.Outline>();
    /// <summary>
    /// Outlines that were on a target before this step touched it; DeleteHDRPOutline skips
    /// destroying these, so a target's own outline survives the step.
    /// </summary>
    private List<NewOutline.Outline> sourceOutlines = new List<NewOutline.Outline>();

    /// <summary>
    /// Chooses the control label that OnTriggerEnter puts in front of the Info prompt: "E - " when
    /// false, the right-trigger label when true.
    /// </summary>
    [SerializeField] private bool VR;

    /// <summary>
    /// OnEnable calls this with the sibling index, so any stage typed in the inspector is replaced
    /// by the step's position under its parent.
    /// </summary>
    public void SetLocalStage(int value) 
    {
        stage = value;
    }

    /// <summary>
    /// Starts the CustomSequenceStarter on this object when the argument is true and such a
    /// component exists; otherwise it returns without effect.
    /// </summary>
    private void TryStartSequence(bool allowSequence)
    {

        CustomSequenceStarter s = GetComponent<CustomSequenceStarter>();

        if (!allowSequence || s == null) return;
        if (allowSequence && s != null)
        {
            s.StartSequence();
        }
    }

    /// <summary>
    /// Key handed to Crypt.Decrypt when Start reads the saved user file.
    /// </summary>
    private string password = "YOUR_ENCRYPTION_KEY";



    /// <summary>
    /// Raised by EnableCollider when the delayed collider enable for the current stage runs; Awake
    /// adds EnableArrow to it.
    /// </summary>
    public UnityEvent OnCurrentStageBegan;
    /// <summary>
    /// Raised at the end of SetSubStage; Awake adds DisableArrow to it, which also clears
    /// interactable.
    /// </summary>
    public UnityEvent actionCompleteEvent;

    

    /// <summary>
    /// The enter event is raised only when a Player- or User-tagged collider enters while this step
    /// is current; the leave event fires on any exit by those tags, whatever the stage.
    /// </summary>
    public UnityEvent playerEnteredTriggerEvent;
    public UnityEvent playerLeftTriggerEvent;
    public UnityEvent handEnteredEvent;
    public UnityEvent handLeftEvent;
    /// <summary>
    /// Turned green while the player is inside the current step's trigger, and back to cyan on exit
    /// or completion.
    /// </summary>
    [SerializeField] private Image azimuthIcon;
    [SerializeField] private Image greenBorder;

    /// <summary>
    /// How the step's work is started: ReachPoint by entering the trigger, Act and ActVR by an E
    /// press or the Invoke methods, Held while E is held, CheckEquipment when the EquipmentHandler
    /// reports the equipment. Custom has no E handling and leaves the start to the Custom method.
    /// </summary>
    public enum ActionType
    {
        ReachPoint =0,
        Act =1,
        Held=2,
        Custom =3,
        CheckEquipment=4,
        ActVR = 5
    }


    public struct InputStruct
    {
        KeyCode key;
        bool isValid;
    }


    Transform startTransform;



    AudioSource currentAudioSource;


    Collider mainCollider;


    [SerializeField] private GameObject blackImage;


    /// <summary>
    /// Registered on defaultEvent in Start; because that event is bound to reaction 0 of the
    /// SignalReceiver, a signal reaching that reaction completes the step.
    /// </summary>
    public void Def()
    {
        SetSubStage();
    }



    Image greenBack;


    private User session;

    /// <summary>
    /// One configured action of the step; outside Start only t[0] is read.
    /// </summary>
    [Serializable]
    public struct TaskAction
    {
        [Header("Тип действия")]
        public ActionType type;

        [Header("Доп. описание действия")]
        public string stageName;

        [Header("Информация о действии")]
        public string Info;


        [Header("После действия добавится в лог")]
        public string log;

        [Header("Timeline-ассет с дорожками действия")]
        public TimelineAsset TimeLineClip;

        [Header("Аудио для действия")]
        public AudioClip currentAudioClip;

        [Header("Необходимый предмет")]
        public string requiredItems;

        [Header("Тратится ли единица предмета на действие")]
        public bool consumesItem;

        [Header("Шаги для движений без TimeLine (Тестовое)")]
        public TransformAction[] steps;

        /// <summary>
        /// Activated by EnableObject3, while ChangedObject below is deactivated by DisableObject3;
        /// switchBefore decides when both happen.
        /// </summary>
        [Header("Активируемый объект")]
        public GameObject toChangeState;
        public float stateChangeTime;
        [Header("Деактивируемый объект")]
        public GameObject ChangedObject;
        /// <summary>
        /// True switches the objects when the action starts (PureAction, PureActionVR or ReachPoint
        /// entry); false leaves the switch to SetSubStage at completion.
        /// </summary>
        [Header("Включать/Выключать перед клипом")]
        public bool switchBefore;

        /// <summary>
        /// CreateHDRPOutline gives each non-null entry an Outline, reusing one that is already
        /// present.
        /// </summary>
        [Header("Объекты для выделения цветом")]
        public GameObject[] OutlineTargets;
        [Header("Дополнительные объекты для выделения")]
        public GameObject[] AdditionalOutline;
        /// <summary>
        /// When false, PureAction and PureActionVR remove the outlines as soon as the action runs;
        /// SetSubStage removes them at completion either way.
        /// </summary>
        [Header("Оставлять выделение после нажатия кнопки?")]
        public bool saveOutline;

        [Header("Создавать выделенную копию отдельно от источника?")]
        public bool isOutlineSeparateFromSource;

        [Header("Цвет выделения доп.объектов (0, 1, 2)")]
        public int colorInt;

        /// <summary>
        /// Written by Play from the director's TimelineAsset; sliderCor divides the playhead time
        /// by it. Because t is an array of structs, an assignment to t[0].timelineDur writes into
        /// the array element itself.
        /// </summary>
        [HideInInspector] public double timelineDur;

        /// <summary>
        /// When true, InitFirst, Update and ChangeArrowState do not show the arrow.
        /// </summary>
        [Header("Убирать стрелку после начала клипа")]
        public bool noArrow;

        /// <summary>
        /// When true and the course is not hardcore, Update outlines the targets in cyan as soon as
        /// the step is current, and OnTriggerExit keeps them visible instead of hiding them.
        /// </summary>
        [Header("Глобальная подсветка")]
        public bool globalOutline;
    }

    /// <summary>
    /// One movement for the StagedMoving coroutines: movingObject is driven toward endPosition, or
    /// back to startPosition. speed is the largest step per frame, in units for position and
    /// degrees for rotation, and is not scaled by frame time.
    /// </summary>
    [Serializable]
    public struct TransformAction
    {
        public Transforms movementType;
        public Transform movingObject;
        public Transform startPosition;
        public Transform endPosition;
        public float speed;
    }

    public enum Transforms
    {
        Move = 0,
        Rotate = 1,
        Both = 2
    }

    /// <summary>
    /// Needs at least one entry, since most methods read t[0] directly.
    /// </summary>
    [Header("Массив поддействий (обычно 1)")]
    [SerializeField] public TaskAction[] t;





    /// <summary>
    /// Loaded from Resources "mainSignal" in Awake; Start keeps markers with this signal only at
    /// each timeline's end time.
    /// </summary>
    [HideInInspector] private SignalAsset mainSignalAsset;
    [HideInInspector] public SignalReceiver mainReceiver;
    [HideInInspector] public UnityEvent defaultEvent;

    /// <summary>
    /// Inspector directors plus the one tagged RDD that Awake appends; every non-null entry gets
    /// this step's clip and is played or paused together.
    /// </summary>
    public List<PlayableDirector> playableDirectors;

    /// <summary>
    /// Filled in Start from the non-null TimeLineClip of each entry of t, after any inspector
    /// entries.
    /// </summary>
    [HideInInspector] public List<TimelineAsset> timelineAssets;




    /// <summary>
    /// The step's index in the lesson, compared with TaskSystem.progress throughout; OnEnable
    /// overwrites it.
    /// </summary>
    [Header("Main Fields")]
    public int stage;


    Transform uts;

    [HideInInspector] public TaskSystem ts;
    GameObject taskBar;

    Color whiteBackColor;
    Color greenBackColor;
    Color yellowBackColor;


    /// <summary>
    /// Latch so that one E press runs the action once: set on key down, cleared on key up and in
    /// OnEnable.
    /// </summary>
    public bool flag;
    /// <summary>
    /// Set once the action has run or the step has completed. While it is set, Update stops
    /// rescheduling the collider and creating the global outline, and the arrow is not shown again.
    /// Cleared by OnDisable and ResetProceeded.
    /// </summary>
    bool proceeded = false;
    GameObject inv;

    /// <summary>
    /// True while the player is inside the current step's trigger; Update polls input only then.
    /// </summary>
    bool interacting;
    GameManager gm;
    bool hasAnim;

    Coroutine sliderC;

    Coroutine stagedMA;
    Coroutine stagedM;
    Coroutine stagedMB;

    bool blockOutline;
    int z;

    /// <summary>
    /// Whether this step's clip has been put on the directors since the last enable; OnEnable
    /// clears it so a reactivated step binds again.
    /// </summary>
    bool clipSet;

    /// <summary>
    /// Set by Update after it creates the global outline, so the outline is made once. It also
    /// makes CreateHDRPOutline return early, so a trigger entry only recolors the existing
    /// outlines. Cleared in OnEnable.
    /// </summary>
    public bool outLined;


    [Header("Описание действия")]
    public string currentTask;

    public GameObject arrow;

    EquipmentHandler equipmentHandler;
    /// <summary>
    /// Tracks whether EnableCollider has run for this activation, so Update schedules just one
    /// delayed enable.
    /// </summary>
    bool colliderEnabled;

    bool audioPlayed;

    bool entered;
    Animation objAnim;

    /// <summary>
    /// True while the player is inside the current step's trigger; the Invoke methods need it and
    /// clear it after acting, so a second call waits for the player to enter again.
    /// </summary>
    [SerializeField] bool interactable;
    ActionHandler actionHandler;


    AnimationEvent aEvent;


    reparentScript localScript;

    /// <summary>
    /// Refreshed from the TaskSystem in OnEnable and Update; when true, the marker child stays
    /// hidden and no global outline is made.
    /// </summary>
    bool hardCore;

    /// <summary>
    /// First-run latch for StagedMoving: when it is false, the next call restarts at step 0.
    /// </summary>
    bool Passed;
    /// <summary>
    /// Index into t[0].steps of the movement in progress.
    /// </summary>
    int localCounter;

    /// <summary>
    /// Progress bar under the UTS canvas, shown while a clip plays and hidden by SetSubStage.
    /// </summary>
    Slider progressSlider;
    private LoggerScript logger;
    /// <summary>
    /// First child of this object, shown while the step is current unless the course is hardcore.
    /// </summary>
    GameObject child;
    GameObject child2;

    GameObject buttonIcon;

    GameObject interactables;



    /// <summary>
    /// True while a Hand-tagged collider is inside the trigger; CheckAndInvokeVRAction requires it.
    /// </summary>
    [SerializeField] bool HandTouched;



    private void Awake()
    {

        outlineLayer = LayerMask.NameToLayer("Selection");
        outlinedObjects = new List<GameObject>();
        outlineColorHandler = FindObjectOfType<OutlineColorHandler>();

        // Ties the arrow to the step's life: it is hidden on completion and shown when the
        // collider comes on for the stage.
        actionCompleteEvent.AddListener(DisableArrow);
        OnCurrentStageBegan.AddListener(EnableArrow);
        // The hierarchy is positional: child 0 is the marker, child 1 holds the ActionHandler and
        // the pick-up objects, and child 3, if present, is the arrow. Reordering the children
        // changes what these lookups find.
        if (transform.childCount > 3)
        {
            arrow = transform.GetChild(3).gameObject;
        }
        blockOutline = true;
        startTransform = transform.GetChild(0).transform;
        logger = FindObjectOfType<LoggerScript>();
        equipmentHandler = GetComponent<EquipmentHandler>();
        mainCollider = GetComponent<Collider>();
        currentAudioSource = GetComponent<AudioSource>();
        yellowBackColor = new Color(1, 1, 0, 0.5f);
        whiteBackColor = new Color(1, 1, 1, 0);
        greenBackColor = new Color(0.08f, 1, 0, 0.5f);
        // Every step listens for stage changes, so its arrow follows whichever step is current.
        ts = GameObject.FindGameObjectWithTag("TaskSystem").GetComponent<TaskSystem>();
        ts._LessonStageChangedEvent.AddListener(ChangeArrowState);
        mainSignalAsset = (SignalAsset)Resources.Load("mainSignal");
        // Appended on each Awake, after any directors set in the inspector.
        playableDirectors.Add(GameObject.FindGameObjectWithTag("RDD").GetComponent<PlayableDirector>());

        taskBar = GameObject.FindGameObjectWithTag("TaskBar");
        uts = GameObject.FindGameObjectWithTag("UTS").transform;

        // Fixed path under the UTS object: children 0, 4, 2, 1 lead to the slider, and 0, 4, 1 to
        // the background image that is tinted white, green or yellow. A missing child throws here.
        progressSlider = uts.transform.GetChild(0).GetChild(4).GetChild(2).GetChild(1).GetComponent<Slider>();
        greenBack = uts.transform.GetChild(0).GetChild(4).GetChild(1).GetComponent<Image>();

    }




    private void Start()
    {
        inv = GameObject.FindGameObjectWithTag("InvCanv");
        interactables = GameObject.FindGameObjectWithTag("Interactables");
        mainReceiver = FindObjectOfType<SignalReceiver>();
        {
            // If a saved user file exists, it is decrypted and parsed; its userName prefixes the
            // PlayerPrefs item keys in CheckItem.
            if (File.Exists(Application.persistentDataPath + "/currentUser.zxc"))
            {
                string jsonStr = File.ReadAllText(Application.persistentDataPath + "/currentUser.zxc");
                jsonStr = Crypt.Decrypt(jsonStr, password);
                session = JsonUtility.FromJson<User>(jsonStr);
            }
        }
        // Without a saved user the name is null, and string concatenation treats null as empty, so
        // an item "Key" is looked up as "_Key".
        if (session == null)
        {
            session = new User();
            session.userName = null;
        }
        defaultEvent.AddListener(Def);

        // Only the timelines of this step's entries are collected; the marker pass below edits
        // these assets.
        for (int i = 0; i < t.Length; i++)
        {
            if (t[i].TimeLineClip != null)
            {
                timelineAssets.Add(t[i].TimeLineClip);
            }
        }
        // Sets up each timeline so that a mainSignal marker sits at its end. Example for a 5 s
        // timeline: markers of that signal at 2 s and 5 s leave only the one at 5 s, and with none
        // at 5 s a new one is created there. Markers of other signals are left alone. The
        // TimelineAsset objects themselves are changed.
        foreach (TimelineAsset asset in timelineAssets)
        {
            // Creates the marker track when it is missing, so the count and creation below have a
            // track to work on.
            if (asset.markerTrack == null)
                asset.CreateMarkerTrack();

            if (asset.markerTrack.GetMarkerCount() > 0)
            {
                int i = 0;
                // ToArray takes a snapshot, so deleting markers inside the loop does not alter the
                // sequence being enumerated.
                foreach (SignalEmitter marker in asset.markerTrack.GetMarkers().OfType<SignalEmitter>().ToArray())
                {
                    // We only want to replace Signal Markers, so ignore everything else
                    if (marker.asset == mainSignalAsset && marker.time != asset.duration)
                    {
                        asset.markerTrack.DeleteMarker(marker);
                    }
                    else if (marker.asset == mainSignalAsset && marker.time == asset.duration)
                    {
                        i++;
                    }
                }
                // i counts the end markers that were kept; zero means a new one is needed.
                if (i == 0)
                {
                    // Create a new Signal marker
                    SignalEmitter m = asset.markerTrack.CreateMarker(typeof(SignalEmitter), asset.duration) as SignalEmitter;
                    m.OnInitialize(asset.markerTrack);
                    m.asset = mainSignalAsset;

                }
            }
            else
            {
                // An empty marker track gets the end marker directly.
                SignalEmitter m = asset.markerTrack.CreateMarker(typeof(SignalEmitter), asset.duration) as SignalEmitter;
                m.OnInitialize(asset.markerTrack);
                m.asset = mainSignalAsset;
            }
        }

        child = gameObject.transform.GetChild(0).gameObject;
        // Child 1 holds the ActionHandler when present; PureAction, PureActionVR and SetSubStage
        // also read child 1 whenever they switch objects.
        if (transform.childCount > 1)
        {
            actionHandler = transform.GetChild(1).GetComponent<ActionHandler>();
        }
        gm = GameObject.FindGameObjectWithTag("GM").GetComponent<GameManager>();
    }

    /// <summary>
    /// Each frame sets the slider to time / timelineDur until the playhead is within Mathf.Epsilon
    /// of the end; for a 4 s clip at 1 s the slider reads 0.25. Directors are handled one after
    /// another, so a later director drives the bar only after the earlier one has reached the end.
    /// A paused director holds the loop in place, and SetSubStage's StopAllCoroutines ends it.
    /// </summary>
    IEnumerator sliderCor()
    {
        foreach (PlayableDirector p in playableDirectors)
        {
            if (p != null)
            {

                while (t[0].timelineDur - p.time > Mathf.Epsilon)
                {
                    if (t[0].timelineDur - p.time <= Mathf.Epsilon)
                    {
                        StopCoroutine(sliderC);
                    }
                    progressSlider.value = (float)(p.time / t[0].timelineDur);
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Tints the task bar yellow, plays every director, records the clip length for the slider,
    /// then starts the step's audio and a new slider coroutine. InputHandle calls this every frame
    /// while E is held for Held actions.
    /// </summary>
    public void Play()
    {
        ts.SetYellow(true);
        ts.SetFullOpacity();
        foreach (PlayableDirector p in playableDirectors)
        {

            if (p != null)
            {

                p.Play();
                TimelineAsset castTimeline = p.playableAsset as TimelineAsset;
                if (castTimeline)
                {
                    // Each director overwrites the value, so with several directors the last one's
                    // timeline length is used.
                    t[0].timelineDur = castTimeline.duration;
                }

            }
        }

        if (currentAudioSource && t[0].currentAudioClip)
        {
            currentAudioSource.clip = t[0].currentAudioClip;
            currentAudioSource.Play();
        }
        sliderC = StartCoroutine(sliderCor());
    }

    /// <summary>
    /// Plays the step's clip on this object's AudioSource, assigning the clip first when another
    /// one is set.
    /// </summary>
    public void PlayAudio()
    {
        if (currentAudioSource && t[0].currentAudioClip != null)
        {
            if (currentAudioSource.clip != t[0].currentAudioClip)
            {
                currentAudioSource.clip = t[0].currentAudioClip;
            }
            currentAudioSource.Play();
        }
    }
    public void StopAudio()
    {
        if (currentAudioSource && t[0].currentAudioClip != null)
        {
            if (currentAudioSource.clip != t[0].currentAudioClip)
            {
                currentAudioSource.clip = t[0].currentAudioClip;
            }
            currentAudioSource.Pause();
        }
    }

    /// <summary>
    /// Pauses rather than stops the directors, so a Held action resumes from the same point when E
    /// is pressed again; then resets the task bar tint.
    /// </summary>
    public void Stop()
    {
        foreach (PlayableDirector p in playableDirectors)
        {

            if (p != null)
            {

                p.Pause();

            }
        }

        if (currentAudioSource && t[0].currentAudioClip != null)
        {
            currentAudioSource.clip = t[0].currentAudioClip;
            currentAudioSource.Pause();
        }
        ts.SetYellow(false);
        ts.BeginFade();
    }

    /// <summary>
    /// For a ReachPoint step that is current, switches the objects, then plays the clip or, with
    /// neither a clip nor movement steps, completes immediately.
    /// </summary>
    void Initialize()
    {
        if (t[0].type == ActionType.ReachPoint && ts.progress == stage)
        {

            if (t[0].toChangeState != null)
            {
                EnableObject3();
            }
            if (t[0].ChangedObject != null)
            {
                DisableObject3();
            }

            if (t[0].TimeLineClip != null)
            {
                greenBack.color = yellowBackColor;
                Play();

            }
            if (t[0].TimeLineClip == null && t[0].steps.Length < 1)
            {
                SetSubStage();
            }
        }

    }




    /// <summary>
    /// Hides the marker child in hardcore; for a step that is not current, turns off its collider
    /// and marker.
    /// </summary>
    private void InitCollider()
    {

        if (hardCore && child != null)
        {
            child.SetActive(false);
        }

        if (ts.progress != stage)
        {
            GetComponent<Collider>().enabled = false;
            if (child != null)
                child.SetActive(false);
        }
    }

    /// <summary>
    /// Puts this step's clip on every director and binds reaction 0 of the SignalReceiver to
    /// defaultEvent, showing the arrow unless noArrow or proceeded is set. Update repeats the same
    /// block every frame.
    /// </summary>
    public void InitFirst()
    {
        if (ts.progress == stage)
        {
            foreach (PlayableDirector p in playableDirectors)
            {
                if (p != null)
                {
                    // The comparison also catches a director that another step has given a
                    // different clip, so the current step takes it back.
                    if (p.playableAsset != t[0].TimeLineClip || !clipSet)
                    {
                        if (arrow != null)
                        {
                            if (!t[0].noArrow && !proceeded)
                            {
                                arrow.SetActive(true);
                            }
                        }

                        if (mainReceiver == null)
                        {
                            mainReceiver = FindObjectOfType<SignalReceiver>();
                        }
                        p.playableAsset = t[0].TimeLineClip;
                        // Reaction 0 of the receiver now raises defaultEvent, whose Def listener
                        // calls SetSubStage.
                        mainReceiver.ChangeReactionAtIndex(0, defaultEvent);
                        clipSet = true;
                    }
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Tracked for any stage, unlike the player logic below.
        if(other.CompareTag("Hand"))
        {
            HandTouched = true;
        }
        ts.SetFullOpacity();
        if (other.tag == "Player" || other.tag == "User")
        {
            // Nothing below runs for a step that is not current.
            if (ts.progress == stage)
            {
                // Set colors for green borders in TaskBar 
                ts.SetGreen(true);
                interactable = true;

                playerEnteredTriggerEvent.Invoke();
                ts.SetFullOpacity();
                if (azimuthIcon != null)
                {
                    azimuthIcon.color = Color.green;
                }
                if (greenBorder != null)
                {
                    greenBorder.enabled = true;
                }
                // Builds the prompt: Info is split on '_' into lines, and the first line gets the
                // control label. Example, non-VR: "Open valve_Turn left" gives "E - Open valve"
                // with "Turn left" on the next line, since KeyCode.E converts to "E".
                if (t[0].Info != null && t[0].Info != "")
                {
                    string inp = "";
                    string res = "";
                    if(!VR)
                    {
                        inp = KeyCode.E + " - ";
                    }
                    else
                    {
                        inp = "R_Trigger - ";
                    }

                    string[] splt = t[0].Info.Split('_');
                    res = inp + splt[0];
                    for (int i = 1; i < splt.Length; i++)
                    {
                        res += Environment.NewLine;
                        res += splt[i];
                    }
                    if(taskBar == null)
                    {
                        taskBar = GameObject.FindGameObjectWithTag("TaskBar");
                    }
                    if(!uts)
                    {
                        uts = GameObject.FindGameObjectWithTag("UTS").transform;
                    }
                    // Fetched again here, so a UTS object found late still gives the current
                    // image.
                    greenBack = uts.transform.GetChild(0).GetChild(4).GetChild(1).GetComponent<Image>();

                    taskBar.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = res;
                }
                // Set colors for green glow in object
                {

                    // CreateHDRPOutline does nothing when the outlines already exist or the global
                    // outline was made; the existing outlines are then shown and turned green.
                    CreateHDRPOutline();
                    ShowHDRPOutline();
                    SetHDRPOutlineGreen();
                }
                interacting = true;

                // Green marks the player in range; a ReachPoint clip switches it to yellow below.
                greenBack.color = greenBackColor;
                // For ReachPoint, entering the trigger is the action: with a clip, the clip starts
                // playing; without one, the step completes at once. When switchBefore is true, the
                // objects are switched in the block below, after that completion; when it is
                // false, SetSubStage switches them.
                if (t[0].type == ActionType.ReachPoint)
                {

                    if (t[0].TimeLineClip != null)
                    {
                        progressSlider.gameObject.SetActive(true);
                        greenBack.color = yellowBackColor;
                        Play();


                    }
                    if (t[0].TimeLineClip == null)
                    {
                        SetSubStage();
                    }

                    if (t[0].switchBefore)
                    {
                        if (t[0].toChangeState != null)
                        {
                            EnableObject3();
                        }
                        if (t[0].ChangedObject != null)
                        {
                            DisableObject3();
                        }

                    }
                }
            }
        }

    }


    public void ShowHDRPOutline()
    {
        foreach (NewOutline.Outline h in linkedOutlines)
        {
            h.enabled = true;
            
        }
        
    }

    /// <summary>
    /// Adds or collects outlines for t[0].OutlineTargets once; skipped when that is already done or
    /// when the global outline exists.
    /// </summary>
    private void CreateHDRPOutline()
    {
        if (HDRPOutlined || outLined)
            return;

        foreach (GameObject g in t[0].OutlineTargets)
        {
            if (g != null)
            {
                InitializeLocalOutline(g);
            }
        }
        HDRPOutlined = true;
    }

    /// <summary>
    /// A target that already has an Outline is reused and recorded as a source, so
    /// DeleteHDRPOutline leaves it. Otherwise a new Outline of width 5 is added, and
    /// DeleteHDRPOutline later destroys it.
    /// </summary>
    void InitializeLocalOutline(GameObject g)
    {
        var sourceOutline = g.GetComponent<NewOutline.Outline>();
        if(sourceOutline != null)
        {
            sourceOutlines.Add(sourceOutline);
            linkedOutlines.Add(sourceOutline);
            return;
        }

        NewOutline.Outline outline = g.AddComponent<NewOutline.Outline>();
        outline.OutlineWidth = 5.0f;

        linkedOutlines.Add(outline);
    }

    /// <summary>
    /// Destroys only the outlines this step added, then forgets all of them; sourceOutlines is
    /// kept, so a reused outline stays protected on later runs.
    /// </summary>
    private void DeleteHDRPOutline()
    {
        foreach (NewOutline.Outline h in linkedOutlines)
        {
            if (!sourceOutlines.Contains(h)) Destroy(h);
        }
        linkedOutlines.Clear();
        HDRPOutlined = false;
    }

    public void SetHDRPOutlineColor(Color c)
    {
        foreach (NewOutline.Outline h in linkedOutlines)
        {
            h.OutlineColor = c;
        }
    }

    public void SetHDRPOutlineGreen()
    {
        foreach (NewOutline.Outline h in linkedOutlines)
        {
            h.OutlineColor = Color.green;
        }
    }

    /// <summary>
    /// Cyan is the idle highlight, used for the global outline and after the player leaves.
    /// </summary>
    public void SetHDRPOutlineWhite()
    {
        foreach (NewOutline.Outline h in linkedOutlines)
        {
            h.OutlineColor = Color.cyan;
        }
    }

    public void HideHDRPOutline()
    {
        foreach (NewOutline.Outline h in linkedOutlines)
        {
            h.enabled = false;
        }
    }
    public void SetHDRPOutlineEffectState(bool state)
    {

    }

    public void EnableHDRPOutlineEffect()
    {
        SetHDRPOutlineEffectState(true);
    }

    public void DisableHDRPOutlineEffect()
    {
        SetHDRPOutlineEffectState(false);
    }

    /// <summary>
    /// Listener on TaskSystem's stage-changed event: it hides the arrow of a step that is not
    /// current, which also clears interactable through DisableArrow, and shows the arrow on the
    /// current step unless noArrow is set.
    /// </summary>
    public void ChangeArrowState()
    {

        if (arrow == null) return;
        if (ts.progress != stage)
        {
            DisableArrow();

        }
        else
        {
            if (!t[0].noArrow)
                EnableArrow();
        }
    }

    /// <summary>
    /// Unlike entry, the player branch here runs whatever the stage: it clears the prompt,
    /// interactable and interacting, resets tints and icons, and recolors the outlines cyan.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Hand"))
        {
            HandTouched = false;

        }
        if (other.tag == "Player" || other.tag == "User")
        {
            interactable = false;
            playerLeftTriggerEvent.Invoke();

            ts.SetGreen(false);
            ts.BeginFade();

            if (azimuthIcon != null)
            {
                azimuthIcon.color = Color.cyan;
            }
            if (greenBorder != null)
            {
                greenBorder.enabled = false;
            }

            if (taskBar == null)
            {
                taskBar = GameObject.FindGameObjectWithTag("TaskBar");
            }
            // With globalOutline set, the targets stay visible and are only switched back from
            // green to cyan below.
            if (!t[0].globalOutline)
            {
                HideHDRPOutline();
            }
            SetHDRPOutlineWhite();
            if (!uts)
            {
                uts = GameObject.FindGameObjectWithTag("UTS").transform;
            }
            greenBack = uts.transform.GetChild(0).GetChild(4).GetChild(1).GetComponent<Image>();
            taskBar.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = null;

            greenBack.color = whiteBackColor;

            if (buttonIcon != null)
            {
                buttonIcon.SetActive(false);
            }

            entered = false;
            interacting = false;
        }
    }


    void InputHandle()
    {
        if (buttonIcon != null)
        {
            buttonIcon.SetActive(true);
        }
        // Held: each frame with E down plays the directors and audio, resuming where they paused.
        // On the release frame GetKey is already false and GetKeyUp is true, so the else branch
        // pauses them.
        if (t[0].type == ActionType.Held)
        {
            if (Input.GetKey(KeyCode.E))
            {
                progressSlider.gameObject.SetActive(true);
                greenBack.color = yellowBackColor;
                Play();
                if (currentAudioSource && !currentAudioSource.isPlaying)
                {
                    PlayAudio();
                }
            }
            else if (Input.GetKeyUp(KeyCode.E))
            {
                greenBack.color = whiteBackColor;
                StopAudio();
                Stop();
            }

        }
        // Presses are latched by flag, so holding E fires once. ReachPoint, Held and
        // CheckEquipment have no case here, but the press still sets the flag.
        if (Input.GetKeyDown(KeyCode.E) && flag == false)
        {
            switch (t[0].type)
            {
                case ActionType.Act:
                    PureAction();
                    break;
                case ActionType.ActVR:
                    PureActionVR();
                    break;
                case ActionType.Custom:

                    break;
            }
            flag = true;

        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            if (flag == true) flag = false;
        }


    }

    /// <summary>
    /// Wraps an angle into [0, 360): subtracting ceil(a / 360) * 360 gives a value in (-360, 0],
    /// and a negative value gets 360 added. Examples: 370 gives 370 - 720 = -350, then 10; for -30,
    /// ceil(-0.083) is 0, so -30 becomes 330; 720 gives 0.
    /// </summary>
    public static float Clamp0360(float eulerAngles)
    {
        float result = eulerAngles - Mathf.CeilToInt(eulerAngles / 360f) * 360f;
        if (result < 0)
        {
            result += 360f;
        }
        if(result >360)
        {
            result -= 360;
        }
        return result;
    }

    /// <summary>
    /// Entry point for outside calls: finds the TaskSystem if it is not yet set, then runs the
    /// action when this step is current and active. It does not require the player to be in the
    /// trigger.
    /// </summary>
    public void Custom()
    {

        if (ts == null)
            ts = FindObjectOfType<TaskSystem>();

        if (ts.progress != stage)
            return;
        if (ts.progress == stage && gameObject.activeInHierarchy)
        {
            PureAction();
        }
    }


    void BlockOutline()
    {
        blockOutline = true;
        SetHDRPOutlineEffectState(false);
    }

    void UnblockOutline()
    {
        blockOutline = false;
        SetHDRPOutlineEffectState(true);
    }

    void InvokePureAction()
    {
        if (!interactable)
            PureAction();
    }
    /// <summary>
    /// Needs the player in the trigger, the step current and the object active; clearing
    /// interactable turns repeated calls into no-ops until the player enters again.
    /// </summary>
    public void InvokeAction()
    {
        if (!interactable)
            return;
        if (ts.progress == stage && gameObject.activeInHierarchy)
        {
            PureAction();
            interactable = false;
        }
    }
    /// <summary>
    /// VR variant of InvokeAction, running PureActionVR under the same conditions.
    /// </summary>
    public void InvokeActionVR()
    {
        if (!interactable)
            return;
        if (ts.progress == stage && gameObject.activeInHierarchy)
        {
            PureActionVR();
            interactable = false;
        }
    }
    /// <summary>
    /// Like InvokeActionVR, but without the active-in-hierarchy check.
    /// </summary>
    void InvokePureActionVR()
    {
        if (!interactable)
            return;
        if (ts.progress == stage)
        { 
            PureActionVR();
            interactable = false;
        }
    }
    /// <summary>
    /// Also needs a Hand-tagged collider inside the trigger, so the VR action fires only when the
    /// hand touches while the player is in range.
    /// </summary>
    void CheckAndInvokeVRAction()
    {
        if (!interactable)
            return;
        if (!HandTouched)
            return;
        if (ts.progress == stage)
        {
            PureActionVR();
            interactable = false;
        }
    }



    /// <summary>
    /// If the required item is missing, nothing changes and the action can be tried again.
    /// Otherwise it switches objects when switchBefore is set, removes outlines unless saveOutline,
    /// clears the prompt and turns the collider off. It then completes at once, or plays the clip
    /// and leaves completion to the end-of-clip signal.
    /// </summary>
    private void PureActionVR()
    {
        if (!CheckItem())
        {
            return;
        }
        else
        {
            if (t[0].switchBefore)
            {

                // BroadcastMessage sends OnPickUp to components on this object and all its
                // children; it is sent only when child 1 has children.
                if (transform.GetChild(1).childCount > 0)
                {
                    BroadcastMessage("OnPickUp");

                }
                if (t[0].toChangeState != null)
                {
                    EnableObject3();
                }
                if (t[0].ChangedObject != null)
                {


                    DisableObject3();
                }
            }
            if (t[0].saveOutline == false)
            {

                HideHDRPOutline();
                DeleteHDRPOutline();
            }
            greenBack.color = whiteBackColor;

            taskBar.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = null;
            proceeded = true;
            GetComponent<Collider>().enabled = false;
            colliderEnabled = false;
            if (t[0].TimeLineClip == null)
            {
                SetSubStage();
            }
            else
            {
                progressSlider.gameObject.SetActive(true);
                greenBack.color = yellowBackColor;
                Play();
            }

        }
    }
    /// <summary>
    /// Same sequence as PureActionVR, except that proceeded is set first and the collider is
    /// switched off through DisableCollider after the clip has started.
    /// </summary>
    private void PureAction()
    {
        if (!CheckItem())
        {
            return;
        }
        else
        {
            proceeded = true;
            if (t[0].switchBefore)
            {

                if (transform.GetChild(1).childCount > 0)
                {
                    BroadcastMessage("OnPickUp");

                }
                if (t[0].toChangeState != null)
                {
                    EnableObject3();
                }
                if (t[0].ChangedObject != null)
                {


                    DisableObject3();
                }
            }
            if (t[0].saveOutline == false)
            {

                HideHDRPOutline();
                DeleteHDRPOutline();
            }
            greenBack.color = whiteBackColor;

            taskBar.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = null;


            if (t[0].TimeLineClip == null)
            {
                SetSubStage();
            }
            else
            {
                progressSlider.gameObject.SetActive(true);
                greenBack.color = yellowBackColor;
                Play();
            }
            DisableCollider();

            GetComponent<Collider>().enabled = false;
            colliderEnabled = false;

        }
    }

    private void TestInput()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            ResetProceeded();
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// One frame of a Move step: moves toward endPosition by at most speed, and once within 0.1
    /// units the next call advances localCounter. Example: at speed 0.25 from 1 unit away, four
    /// moves reach the target and the fifth call advances.
    /// </summary>
    void PureMovingObject()
    {
        if (Vector3.Distance(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].endPosition.position) > 0.1f)
        {

            t[0].steps[localCounter].movingObject.transform.position = Vector3.MoveTowards(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].endPosition.position, t[0].steps[localCounter].speed);
        }
        else
        {
            localCounter++;
            return;
        }

    }
    /// <summary>
    /// Reverse of PureMovingObject, moving toward startPosition; within tolerance it steps
    /// localCounter back, stopping at 0.
    /// </summary>
    void PureMovingObjectBack()
    {
        if (Vector3.Distance(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].startPosition.position) > 0.1f)
        {
            t[0].steps[localCounter].movingObject.transform.position = Vector3.MoveTowards(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].startPosition.position, t[0].steps[localCounter].speed);
        }
        else
        {
            if (localCounter > 0)
                localCounter--;
            return;
        }

    }

    /// <summary>
    /// Rotation version of PureMovingObject: the tolerance is 1 degree and speed is in degrees per
    /// call.
    /// </summary>
    void PureRotatingObject()
    {
        if (Quaternion.Angle(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].endPosition.rotation) > 1)
        {

            t[0].steps[localCounter].movingObject.transform.rotation = Quaternion.RotateTowards(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].endPosition.rotation, t[0].steps[localCounter].speed);
        }
        else
        {
            localCounter++;
            return;
        }

    }

    void PureRotatingObjectBack()
    {
        if (Quaternion.Angle(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].startPosition.rotation) > 1)
        {

            t[0].steps[localCounter].movingObject.transform.rotation = Quaternion.RotateTowards(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].startPosition.rotation, t[0].steps[localCounter].speed);
        }
        else
        {
            if (localCounter > 0)
                localCounter--;
            return;
        }

    }

    /// <summary>
    /// Moves and rotates in the same frame, and advances only when both the position (0.1 units)
    /// and the rotation (1 degree) are within tolerance.
    /// </summary>
    void MoveAndRotateObject()
    {
        bool rotFlag = false;
        bool moveFlag = false;
        if (Quaternion.Angle(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].endPosition.rotation) > 1)
        {

            t[0].steps[localCounter].movingObject.transform.rotation = Quaternion.RotateTowards(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].endPosition.rotation, t[0].steps[localCounter].speed);
        }
        else
        {
            rotFlag = true;
        }
        if (Vector3.Distance(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].endPosition.position) > 0.1f)
        {
            t[0].steps[localCounter].movingObject.transform.position = Vector3.MoveTowards(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].endPosition.position, t[0].steps[localCounter].speed);
        }
        else
        {
            moveFlag = true;
        }
        if (rotFlag && moveFlag)
        {
            localCounter++;
        }

    }
    void MoveAndRotateObjectBack()
    {
        bool rotFlag = false;
        bool moveFlag = false;
        if (Quaternion.Angle(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].startPosition.rotation) > 1)
        {

            t[0].steps[localCounter].movingObject.transform.rotation = Quaternion.RotateTowards(t[0].steps[localCounter].movingObject.transform.rotation, t[0].steps[localCounter].startPosition.rotation, t[0].steps[localCounter].speed);
        }
        else
        {
            rotFlag = true;
        }
        if (Vector3.Distance(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].startPosition.position) > 0.1f)
        {
            t[0].steps[localCounter].movingObject.transform.position = Vector3.MoveTowards(t[0].steps[localCounter].movingObject.transform.position, t[0].steps[localCounter].startPosition.position, t[0].steps[localCounter].speed);
        }
        else
        {
            moveFlag = true;
        }
        if (rotFlag && moveFlag)
        {
            if (localCounter > 0)
                localCounter--;

        }

    }

    /// <summary>
    /// Starts a fresh StagedMoving every frame; each one does its single movement step before its
    /// first yield, so this loop advances the movement once per frame. SetSubStage's
    /// StopAllCoroutines ends the loop.
    /// </summary>
    IEnumerator StagedMovingAuto()
    {
        while (true)
        {
            stagedM = StartCoroutine(StagedMoving());
            yield return null;
        }
    }

    /// <summary>
    /// One frame of staged movement. Once localCounter reaches steps.Length, it resets the counter
    /// and the latch and completes the step through SetSubStage.
    /// </summary>
    IEnumerator StagedMoving()
    {
        if (localCounter >= t[0].steps.Length)
        {
            localCounter = 0;
            Passed = false;
            SetSubStage();
            StopCoroutine(stagedM);
            yield break;
        }

        // The first run after a completion restarts from step 0.
        if (!Passed)
        {
            localCounter = 0;
            Passed = true;
        }

        if (Passed && localCounter < t[0].steps.Length)
        {
            switch (t[0].steps[localCounter].movementType)
            {
                case Transforms.Move:
                    PureMovingObject();
                    break;

                case Transforms.Rotate:
                    PureRotatingObject();
                    break;

                case Transforms.Both:
                    MoveAndRotateObject();
                    break;
            }
        }
        yield return null;
    }


    /// <summary>
    /// Mirror of StagedMoving that drives the steps toward their start positions.
    /// </summary>
    IEnumerator StagedMovingBack()
    {
        if (localCounter >= t[0].steps.Length)
        {
            localCounter = 0;
            Passed = false;
            SetSubStage();
            StopCoroutine(stagedMB);
            yield break;
        }

        if (!Passed)
        {
            localCounter = 0;
            Passed = true;
        }

        if (Passed && localCounter < t[0].steps.Length)
        {
            switch (t[0].steps[localCounter].movementType)
            {
                case Transforms.Move:
                    PureMovingObjectBack();
                    break;

                case Transforms.Rotate:
                    PureRotatingObjectBack();
                    break;

                case Transforms.Both:
                    MoveAndRotateObjectBack();
                    break;


            }
        }
        yield return null;
    }

    public void ResetProceeded()
    {
        proceeded = false;
    }

    private void Update()
    {

        // Fallbacks for when the UI was not found earlier; here the task bar is taken as UTS child
        // 0.
        if (uts == null)
            uts = GameObject.FindGameObjectWithTag("UTS").transform;
        if (taskBar == null)
        {
            taskBar = uts.transform.GetChild(0).gameObject;
        }


        if (ts.progress == stage)
        {
            // Polled every frame; once the equipment check passes, the step completes through
            // SetSubStage.
            if (t[0].type == ActionType.CheckEquipment)
            {
                if (equipmentHandler.CheckForEquipment())
                {
                    SetSubStage();
                }
            }

            hardCore = ts.currentCourseHardcore;
            // Before the action runs, the global outline is created once, and EnableCollider is
            // scheduled 0.75 s ahead; IsInvoking stops a new Invoke from being queued every frame
            // during that delay. Example: a step that becomes current at 10 s gets its collider
            // and OnCurrentStageBegan at 10.75 s.
            if (!proceeded)
            {
                if (t[0].globalOutline && !outLined && !hardCore)
                {
                    CreateHDRPOutline();
                    ShowHDRPOutline();
                    SetHDRPOutlineWhite();
                    outLined = true;
                }
                if (!colliderEnabled && !IsInvoking(nameof(EnableCollider)))
                {
                    Invoke(nameof(EnableCollider), 0.75f);
                }
            }
            // Written every frame while the step is current, so this step's text replaces the
            // previous step's.
            ts.taskText.text = currentTask;

            if (child != null)
            {
                if (!hardCore)
                {
                    child.SetActive(true);

                }
            }

            if (interacting)
            {
                InputHandle();
            }

            // Same binding as InitFirst, repeated here so that a director taken by another step is
            // reclaimed.
            foreach (PlayableDirector p in playableDirectors)
            {
                if (p != null)
                {
                    if (p.playableAsset != t[0].TimeLineClip || !clipSet)
                    {
                        if (arrow != null)
                        {
                            if (!t[0].noArrow && !proceeded)
                            {
                                arrow.SetActive(true);
                            }
                        }

                        if (mainReceiver == null)
                        {
                            mainReceiver = FindObjectOfType<SignalReceiver>();
                        }
                        p.playableAsset = t[0].TimeLineClip;
                        mainReceiver.ChangeReactionAtIndex(0, defaultEvent);
                        clipSet = true;
                    }
                }
            }

            if (t.Length > 0)
            {
                // The subtask line shows "-" plus stageName, or is cleared when stageName is
                // empty.
                if (t[0].stageName != null && t[0].stageName != "")
                {
                    ts.subTaskText.text = "-" + t[0].stageName;

                }
                else
                {
                    ts.subTaskText.text = null;
                }
            }
            if(ts.progress == -1)
            {
                ts.subTaskText.text = null;
            }


        }
        else
        {
            // Steps that are not current keep their collider off until they have run; a step that
            // has proceeded already turned it off itself.
            if (!proceeded)
            {
                mainCollider.enabled = false;
                colliderEnabled = false;
            }
            interacting = false;
        }

    }


    private void OnDestroy()
    {
    }

    /// <summary>
    /// Adds a component of the same runtime type to destination and copies the public fields by
    /// reflection (Type.GetFields with no flags); properties and non-public fields are not copied.
    /// </summary>
    private Component CopyComponent(Component original, GameObject destination)
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        var fields = type.GetFields();
        foreach (var field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy;
    }


    public void DisableObject3()
    {
        GameObject objectToDisable = t[0].ChangedObject;
        if (objectToDisable)
        {
            objectToDisable.SetActive(false);
        }
    }

    public InputStruct[] inputs;

    public void EnableObject3()
    {
        GameObject objectToEnable = t[0].toChangeState;
        if (objectToEnable)
        {
            objectToEnable.SetActive(true);
        }
    }


    /// <summary>
    /// With no required item, the check succeeds. Otherwise success needs a PlayerPrefs count above
    /// zero under userName + "_" + item, and an inventory child named exactly like the item.
    /// Example: user "u1", item "Wrench", count 2 and a child "Wrench" present: with consumesItem
    /// the count drops to 1 and the result is true. A count of 0, no such child or an empty
    /// inventory gives false. The decrement is clamped at 0.
    /// </summary>
    private bool CheckItem()
    {
        bool res = false;
        if (t[0].requiredItems != null && t[0].requiredItems != "")
        {
            for (int i = 0; i < inv.transform.childCount; i++)
            {
                if (PlayerPrefs.GetInt(session.userName + "_" + t[0].requiredItems) > 0)
                {
                    if (inv.transform.GetChild(i).name == t[0].requiredItems)
                    {
                        if (t[0].consumesItem)
                        {
                            PlayerPrefs.SetInt(session.userName + "_" + t[0].requiredItems, PlayerPrefs.GetInt(session.userName + "_" + t[0].requiredItems) - 1);
                            if (PlayerPrefs.GetInt(session.userName + "_" + t[0].requiredItems) < 0)
                            {
                                PlayerPrefs.SetInt(session.userName + "_" + t[0].requiredItems, 0);
                            }
                        }
                        res = true;
                        break;
                    }
                    else
                    {
                        res = false;
                    }
                }
            }

        }
        else
        {
            res = true;
        }
        return res;
    }

    /// <summary>
    /// Completes the step. Objects are switched here unless switchBefore already did it, and
    /// coroutines (slider, staged movement) stop before the UI resets. The stage hand-off and the
    /// events come last, after the collider is off, so listeners see this step finished.
    /// </summary>
    public void SetSubStage()
    {
        proceeded = true;
        if (blackImage != null)
        {
            blackImage.SetActive(true);
        }
        {
            if (!t[0].switchBefore)
            {
                if (transform.GetChild(1).childCount > 0)
                {
                    BroadcastMessage("OnPickUp");
                }
                if (t[0].toChangeState != null)
                {
                    EnableObject3();
                }
                if (t[0].ChangedObject != null)
                {
                    DisableObject3();
                }

            }
        }

        // Also ends the slider and any staged-movement loop started by this component.
        StopAllCoroutines();
        progressSlider.gameObject.SetActive(false);
        DeleteHDRPOutline();

        if (taskBar == null)
        {
            taskBar = GameObject.FindGameObjectWithTag("TaskBar");
        }
        if (!uts)
        {
            uts = GameObject.FindGameObjectWithTag("UTS").transform;
        }
        greenBack = uts.transform.GetChild(0).GetChild(4).GetChild(1).GetComponent<Image>();
        greenBack.color = whiteBackColor;
        taskBar.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = null;
        // Rolling log in task bar child 2: when the text has exactly five lines, the oldest is
        // dropped before the new entry is appended, so the log stays at five lines. Example: "a"
        // to "e" becomes "b" to "e", then "f" is added. Starting from empty text, the first append
        // gives a blank first line followed by the entry.
        if (t[0].log != null && t[0].log != "")
        {
            if(taskBar.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text != null)
            {
                string[] splits = taskBar.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                if (splits.Length == 5)
                {

                    taskBar.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = splits[1]
                        + Environment.NewLine
                        + splits[2]
                        + Environment.NewLine
                        + splits[3]
                        + Environment.NewLine
                        + splits[4];
                }
            }
            if (t[0].log != "" &&t[0].log != null)
            {
                taskBar.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text += Environment.NewLine + t[0].log;
            }
            else
            {
                taskBar.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = t[0].log;
            }

        }

        // Records the completed stage and its log text with the LoggerScript.
        if (logger != null && t[0].log != string.Empty)
        {
            logger.LogStep(stage, t[0].log, true);
        }

            // Hands stage + 1 to TaskSystem.SetStage; since stage comes from the sibling index,
            // stage + 1 is the next sibling.
            ts.SetStage(stage + 1);
            ts.SetYellow(false);
        ts.SetGreen(false);
        ts.BeginFade();

        if (azimuthIcon != null)
        {
            azimuthIcon.color = Color.cyan;
        }
        if (greenBorder != null)
        {
            greenBorder.enabled = false;
        }
        DisableCollider();
        GetComponent<Collider>().enabled = false;
        colliderEnabled = false;
        if (arrow != null)
        {
            arrow.SetActive(false);
        }

        // Raises the stage-changed event, so every step updates its arrow, then raises
        // actionCompleteEvent, which hides this step's arrow.
        ts._LessonStageChangedEvent.Invoke();
        actionCompleteEvent.Invoke();
        Debug.LogError(gameObject.name);
        // Requires the parent to carry an OrderSetter, which receives the same next index.
        transform.parent.GetComponent<OrderSetter>().UpdateStepIndex(stage + 1);
    }

    /// <summary>
    /// Also clears interactable, so Invoke calls after completion do nothing.
    /// </summary>
    public void DisableArrow()
    {
        if (arrow != null)
            arrow.SetActive(false);
        else Debug.LogError("Arrow is missing?");

        interactable = false;
    }

    public void EnableArrow()
    {
        if (arrow != null)
        {
            arrow.SetActive(true);
        }
    }

    private void TryEndSequence()
    {
        CustomSequenceEnd s = GetComponent<CustomSequenceEnd>();
        if (s != null)
        {
            s.EndSequence();
        }
    }


    /// <summary>
    /// Called by Update through Invoke after the 0.75 s delay.
    /// </summary>
    private void EnableCollider()
    {
        GetComponent<Collider>().enabled = true;
        OnCurrentStageBegan.Invoke();
        colliderEnabled = true;
    }
    /// <summary>
    /// Resets per-activation state so that a step disabled and enabled again runs as new: the stage
    /// is taken from the sibling index, and the input latch and the outline and clip flags are
    /// cleared. ts is assigned in this object's Awake, which runs before its OnEnable.
    /// </summary>
    private void OnEnable()
    {
        SetLocalStage(transform.GetSiblingIndex());
        flag = false;
        UnblockOutline();
        outLined = false;
        clipSet = false;
        colliderEnabled = false;
        child = transform.GetChild(0).gameObject;
        audioPlayed = false;
        child = gameObject.transform.GetChild(0).gameObject;

        if (ts.hardCore == true)
        {
            hardCore = true;
            child.SetActive(false);
        }


    }

    /// <summary>
    /// Turns off the trigger collider and marks it off; since proceeded is already set by its
    /// callers, Update does not schedule it again.
    /// </summary>
    private void DisableCollider()
    {
        StopAudioStepDescription();
        GetComponent<Collider>().enabled = false;
        colliderEnabled = false;
    }
    /// <summary>
    /// Removes the added outlines and clears proceeded, so the step can run again after it is
    /// re-enabled.
    /// </summary>
    private void OnDisable()
    {
        if (arrow != null)
        {
            arrow.SetActive(false);
        }

        DeleteHDRPOutline();
        proceeded = false;

        audioPlayed = false;
        colliderEnabled = false;
    }



    private void PlayAudioStepDescription()
    {
        audioPlayed = true;
    }

    private void StopAudioStepDescription()
    {
    }
}
