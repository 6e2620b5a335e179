///GGJ21/Scripts/CLevelHandler.cs
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GGJ21;
using TMPro;
using DalviLia.Framework.Runtime;
using DalviLia.Framework.Runtime.StateMachine;
using DalviLia.Framework.Runtime.UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Keeps one full-screen overlay image and fades its alpha in fixed-step increments. The fade-to
/// direction ends by running the queued OnEffectEnd callbacks, which is how FadeToScene and
/// CGameManager chain a scene load or a summary screen after the screen is covered.
/// </summary>
public class CLevelHandler : MonoBehaviour {
    /// Singleton Reference ///
    public static CLevelHandler Inst;

    /// FadeEffect Objects ///
    private Image   Image;
    /// <summary>
    /// Alpha change per physics step, set as 1 / (duration / Time.fixedDeltaTime). For example, a 2
    /// s fade with a 0.02 s fixed step gives 100 steps of 0.01 each.
    /// </summary>
    private float   FadeFixedAmount;

    /// FadeEffect States ///
    private const uint  STATE_NORMAL          = 0;
    /// <summary>
    /// Both fade-from calls (black and white) use this state, because the colour is set by the
    /// caller and FixedUpdate only lowers alpha.
    /// </summary>
    private const uint  STATE_FADE_FROM_BLACK = 1;
    /// <summary>
    /// Both fade-to calls (black and white) share this state, so only one fade-to can run at a
    /// time, whatever its colour.
    /// </summary>
    private const uint  STATE_FADE_TO_BLACK   = 2;

    /// Current Fade Effect State ///
    private uint    State;

    /// Callback called when fade effect ended ///
    public Action   OnEffectEnd;

    // Scene to load name. Temporary variable
    private string FadeToSceneName = "";

    /// <summary>
    /// A second handler destroys its own GameObject but still runs the rest of Awake, so it builds
    /// its own overlay hierarchy as well.
    /// </summary>
    private void Awake() {
        if(Inst == null) {
            Inst = this;
        } else if(Inst != this) {
            Destroy(gameObject);
        }

        // The overlay lives on a new root object, not on this component's GameObject, so it is a
        // separate object in the scene.
        GameObject Root = new GameObject("LevelHandler");
        GameObject CanvasObj = new GameObject("Canvas");
        Canvas Canv = CanvasObj.AddComponent<Canvas>();
        CanvasObj.transform.SetParent(Root.transform);
        GameObject ImageObj = new GameObject("Image");
        Image = ImageObj.AddComponent<Image>();
        ImageObj.transform.SetParent(CanvasObj.transform);

        Canv.renderMode = RenderMode.ScreenSpaceOverlay;
        // A high sorting order puts the overlay above screen-space canvases with a lower order, so
        // the fade covers the game UI.
        Canv.sortingOrder = 500;
        // Hidden until a fade starts; SetState toggles visibility, while FixedUpdate only changes
        // alpha.
        Image.enabled = false;
        // Anchors from (0,0) to (1,1) stretch the image with the canvas, so it follows the screen
        // size.
        Image.rectTransform.anchorMin = new Vector2(0, 0);
        Image.rectTransform.anchorMax = new Vector2(1, 1);
    }

    // Start is called before the first frame update
    private void Start() {
        
    }

    // Update is called once per frame
    private void Update() {
        
    }

    /// Called automaticly every physics step ///
    private void FixedUpdate() {
        // Alpha moves in FixedUpdate rather than Update, so a fade takes the same number of
        // physics steps whatever the frame rate.
        switch (State) {
            case STATE_FADE_FROM_BLACK:
                // Example: with alpha 0.3 and a step of 0.5, the result is -0.2, so the branch
                // below hides the image instead of writing a negative alpha.
                float DecreasedAlpha = Image.color.a - FadeFixedAmount;
                // If alpha value fades to zero:
                if(DecreasedAlpha <= 0) {
                    DecreasedAlpha = 0f;
                    // SetState(STATE_NORMAL) disables the image, so the last alpha value is never
                    // written; the next fade sets a fresh colour anyway.
                    SetState(STATE_NORMAL);
                    break;
                }
                Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, DecreasedAlpha);
                break;

            case STATE_FADE_TO_BLACK:
                // Example: alpha 0.995 plus a step of 0.01 gives 1.005, which counts as done, and
                // the callbacks run on this step.
                float IncreasedAlpha = Image.color.a + FadeFixedAmount;
                // If alpha value reach maximum:
                if (IncreasedAlpha >= 1) {
                    IncreasedAlpha = 1f;
                    // The fade is done: the state goes back to normal with the image still shown,
                    // and the callbacks are taken off before they run, so each runs once.
                    State = STATE_NORMAL;
                    Action Callbacks = OnEffectEnd;
                    OnEffectEnd = null;
                    Callbacks?.Invoke();
                    break;
                }
                Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, IncreasedAlpha);
                break;
        }
    }

    /// <summary>
    /// Immediately fade from black screen to normal ///
    /// </summary>
    /// <param name="duration">Duration of fading</param>
    public void FadeFromBlack(float duration) {
        // Starts fully opaque black; FixedUpdate then lowers alpha from 1 to 0 over the given
        // duration.
        Image.color = new Color(0, 0, 0, 1f);
        // A duration of zero gives an infinite step, so the fade ends on the first physics step.
        FadeFixedAmount = 1f / (duration / Time.fixedDeltaTime);
        SetState(STATE_FADE_FROM_BLACK);
    }

    public void FadeFromWhite(float duration) {
        // Unity Color components are floats, and these values are all well above 1. The overlay
        // starts fully opaque, and FixedUpdate then fades it out exactly as FadeFromBlack does.
        Image.color = new Color(255, 255, 255, 1f);
        FadeFixedAmount = 1f / (duration / Time.fixedDeltaTime);
        SetState(STATE_FADE_FROM_BLACK);
    }

    /// <summary>
    /// Immediately fade to black screen ///
    /// </summary>
    /// <param name="duration"> Duration of fading </param>
    /// <param name="callback"> Callback to call when fade ended </param>
    public void FadeToBlack(float duration, Action callback) {
        // The colour resets to transparent before the state check. A call during a running fade-to
        // therefore restarts alpha at 0, but keeps the first call's duration and callbacks.
        Image.color = new Color(0, 0, 0, 0f);
        if(State != STATE_FADE_TO_BLACK) {
            FadeFixedAmount = 1f / (duration / Time.fixedDeltaTime);
            // += adds to the multicast delegate. A callback is only added when no fade-to is
            // running, and FixedUpdate clears the list once it has run.
            OnEffectEnd += callback;
            SetState(STATE_FADE_TO_BLACK);
        }
    }

    /// <summary>
    /// Same flow as FadeToBlack with a white overlay; it shares the fade-to state and the callback
    /// list with it.
    /// </summary>
    public void FadeToWhite(float duration, Action callback) {
        Image.color = new Color(255, 255, 255, 0f);
        if (State != STATE_FADE_TO_BLACK) {
            FadeFixedAmount = 1f / (duration / Time.fixedDeltaTime);
            OnEffectEnd += callback;
            SetState(STATE_FADE_TO_BLACK);
        }
    }

    /// <summary>
    /// Suspend fading from black ///
    /// </summary>
    public void SuspendFade() {
        // Only a fade-from can be cut short here; a running fade-to keeps going, and its callbacks
        // still run.
        if(State == STATE_FADE_FROM_BLACK) {
            SetState(STATE_NORMAL);
        }
    }

    /// <summary>
    /// Set new state of FadeToBlack effect ///
    /// </summary>
    /// <param name="state">New state</param>
    private void SetState(uint state) {
        // Only visibility depends on the state; alpha and the step size are set by the Fade*
        // methods before they call this.
        switch (state) {
            case STATE_NORMAL:
                Image.enabled = false;
                break;
            case STATE_FADE_FROM_BLACK:
                Image.enabled = true;
                break;
            case STATE_FADE_TO_BLACK:
                Image.enabled = true;
                break;
        }
        State = state;
    }

    /// <summary>
    /// Reset current scene ///
    /// </summary>
    public void ResetActiveScene() {
        // Reloads the current scene by name at once, with no fade.
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Fade to black and load new scene ///
    /// </summary>
    /// <param name="sceneName">New scene name</param>
    /// <param name="duration">Fade duration</param>
    public void FadeToScene(string sceneName, float duration) {
        // Kept in a field because FadeToBlack's callback takes no arguments; FadeToSceneCallback
        // reads the name back when the fade ends.
        FadeToSceneName = sceneName;
        // If a fade-to is already running, this callback is not queued, but the stored name is
        // still replaced.
        FadeToBlack(duration, FadeToSceneCallback);
    }

    /// <summary>
    /// Callback after effect ended - load level ///
    /// </summary>
    private void FadeToSceneCallback() {
        // An empty name throws instead of calling LoadScene, so the fade ends with the screen
        // covered and no scene loaded.
        if (FadeToSceneName.Equals(string.Empty))
            throw new Exception("Scene name missing when loading screen");
        UnityEngine.SceneManagement.SceneManager.LoadScene(FadeToSceneName);
    }
}
///GGJ21/Scripts/CSign.cs

public class CSign : MonoBehaviour
{
    /// <summary>
    /// Text shown while a Player-tagged collider stays inside this object's trigger.
    /// </summary>
    public string message;
    public TextMeshPro mes;
    // Start is called before the first frame update
    void Start()
    {
        // Clears the text at start, so the sign shows nothing until the player enters the trigger.
        mes.SetText("");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only colliders tagged "Player" change the text; any other object passing through the trigger
    /// is ignored.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            mes.SetText(message);
        }
        
    }
    /// <summary>
    /// Clears the text when the player leaves, so the message is only visible while the player is
    /// inside the trigger.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            mes.SetText("");
        }

    }
}
///GGJ21/Scripts/Sound.cs
[System.Serializable]
public class Sound 
{
    /// <summary>
    /// Serializable settings for one sound; each Range attribute limits the value's inspector
    /// slider to the bounds shown.
    /// </summary>
    public AudioClip clip;
    public bool loop;
    public AudioMixerGroup mixerGroup;
    public string name;
    [Range(0f, 1f)]
    public float volume = 0.75f;
    [Range(0f, 1f)]
    public float volumeVariance = 0.1f;
    /// <summary>
    /// The pitch range starts at 0.1, not 0, so the slider cannot reach a pitch of zero.
    /// </summary>
    [Range(.1f, 3f)]
    public float pitch = 1f;
    [Range(0f, 1f)]
    public float pitchVariance = 0.1f;
    /// <summary>
    /// Hidden from the inspector, so it is set from code rather than in the editor.
    /// </summary>
    [HideInInspector]
    public AudioSource source;
  
    
}
///GGJ21/Scripts/audioAttack.cs

public class audioAttack : StateMachineBehaviour
{
    CAudioFX fx;
    float timeCounter;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }
}
/* Assets/GGJ21/Scripts/CStateCanvasGroup.cs */

namespace DalviLia.Framework.Runtime.UI {
    /// <summary>
    /// Context for the canvas-group fade states: the group whose alpha changes, and the Duration in
    /// seconds for a full 0-to-1 change.
    /// </summary>
    internal class CStateCanvasGroup : CContext {
        // CanvasGroup
        private CanvasGroup _canvasGroup;
        public CanvasGroup CanvasGroup {
            get {
                return _canvasGroup;
            }
            set {
                _canvasGroup = value;
            }
        }

        /// <summary>
        /// Seconds for a full alpha change. Both states divide Time.deltaTime by it, so 0.5 moves
        /// alpha twice as fast as 1.
        /// </summary>
        private float _duration;
        public float Duration {
            get {
                return _duration;
            }
            set {
                _duration = value;
            }
        }
    }
}
/* Assets/GGJ21/Scripts/CStateCanvasGroupDecreaseAlpha.cs */

namespace DalviLia.Framework.Runtime.UI {
    /// <summary>
    /// Lowers the group's alpha from its current value each frame and removes its context from the
    /// manager once alpha reaches 0.
    /// </summary>
    internal class CStateCanvasGroupDecreaseAlpha : IState {
        public void OnEnter(CContext context) {
            // Nothing
        }

        public void OnExit(CContext context) {
            // Nothing
        }

        public void OnFixedUpdate(CContext context) {
        }

        public void OnUpdate(CContext context) {
            // The cast assumes the context is a CStateCanvasGroup; any other CContext throws
            // InvalidCastException.
            CStateCanvasGroup canvasGroupContext = (CStateCanvasGroup) context;
            // Update Alpha
            canvasGroupContext.CanvasGroup.alpha -= Time.deltaTime / canvasGroupContext.Duration;
            // When 0
            if (canvasGroupContext.CanvasGroup.alpha <= 0) {
                // Remove from manager
                CStateMachinesManager.Inst.RemoveStateMachine(context);
            }
        }
    }
}
/* Assets/GGJ21/Scripts/CStateCanvasGroupIncreaseAlpha.cs */

namespace DalviLia.Framework.Runtime.UI {
    /// <summary>
    /// Raises the group's alpha from 0 each frame and removes its context from the manager when
    /// alpha equals 1.
    /// </summary>
    internal class CStateCanvasGroupIncreaseAlpha : IState {

        /// <summary>
        /// OnEnter runs inside CContext.SetState, so the group turns transparent as soon as the
        /// state is set, even before the context joins the manager.
        /// </summary>
        public void OnEnter(CContext context) {
            // Reset canvas up to zero
            ((CStateCanvasGroup)context).CanvasGroup.alpha = 0f;
        }

        public void OnExit(CContext context) {
            // Nothing
        }

        public void OnFixedUpdate(CContext context) {
        }

        public void OnUpdate(CContext context) {
            // Example: with Duration 1 and frames of 0.02 s, alpha rises 0.02 per frame and
            // reaches 1 after about 50 frames.
            CStateCanvasGroup canvasGroupContext = (CStateCanvasGroup) context;
            // Update alpha
            canvasGroupContext.CanvasGroup.alpha += Time.deltaTime / canvasGroupContext.Duration;
            // When done
            if (canvasGroupContext.CanvasGroup.alpha == 1) {
                // Removing the context stops further updates; the alpha stays at its last value.
                CStateMachinesManager.Inst.RemoveStateMachine(context);
            }
        }
    }
}
/* CContext.cs */

namespace DalviLia.Framework.Runtime.StateMachine {
    /// <summary>
    /// Base for state-machine contexts. It holds the current state and passes updates to it,
    /// handing itself to each state so the state can read its own data from the context.
    /// </summary>
    public abstract class CContext : IContext {
        // State
        private IState _currentState;
        /// <summary>
        /// The setter changes state without running OnExit or OnEnter; SetState is the path that
        /// runs both.
        /// </summary>
        public IState CurrentState {
            get {
                return this._currentState;
            }
            set {
                this._currentState = value;
            }
        }

        /* Change state */
        public void SetState(IState state) {
            // Exit current
            if(CurrentState != null)
                CurrentState.OnExit(this);
            // Set state
            CurrentState = state;
            // Enter new
            CurrentState.OnEnter(this);
        }

        /* Update */
        public void Update() {
            // Update current
            if (CurrentState != null)
                CurrentState.OnUpdate(this);
        }

        /// <summary>
        /// With no state set, Update and FixedUpdate do nothing, so a context can be registered
        /// before it has a state.
        /// </summary>
        public void FixedUpdate() {
            // Update current
            if (CurrentState != null)
                CurrentState.OnFixedUpdate(this);
        }

    }
}
/* Assets/GGJ21/Scripts/CStateMachinesManager.cs */

namespace DalviLia.Framework.Runtime.StateMachine {
    /// <summary>
    /// Scene singleton that drives every registered context from Unity's Update and FixedUpdate, so
    /// states can run without being MonoBehaviours.
    /// </summary>
    public class CStateMachinesManager : MonoBehaviour {
        /// <summary>
        /// Each context is held at most once; AddStateMachine skips a context already in the list.
        /// </summary>
        private List<IContext> _contexts = new List<IContext>();
        public static CStateMachinesManager Inst;

        // Contexts
        public List<IContext> Contexts {
            get {
                return _contexts;
            }
            set {
                _contexts = value;
            }
        }

        /* Called by Unity if created */
        private void FixedUpdate()
        {
            // Iterates a copy, because a state may call RemoveStateMachine during its update, and
            // changing a List while enumerating it throws.
            foreach (IContext context in Contexts.ToArray()) {
                context.FixedUpdate();
            }
        }

        /* Called by Unity if created */
        private void Update()
        {
            // The same copy keeps a context that removes itself this frame from breaking the loop;
            // contexts added during the loop are first updated next frame.
            foreach(IContext context in Contexts.ToArray()) {
                context.Update();
            }
        }

        /* Add a context */
        public void AddStateMachine(IContext context) {
            // Skipping duplicates keeps a context from being updated twice per frame.
            if (!_contexts.Contains(context)) {
                Contexts.Add(context);
            }
        }

        /* Remove a context */
        public void RemoveStateMachine(IContext context) {
            // Removing a context that is not in the list does nothing.
            Contexts.Remove(context);
        }

        /* Awake, singleton */
        private void Awake() {
            // The first instance becomes Inst. Later ones destroy their GameObject, and the
            // contexts they held are never updated.
            if(Inst == null) {
                Inst = this;
            } else if( Inst != this) {
                Destroy(gameObject);
            }
        }
    }
}
///GGJ21/Scripts/CCamera.cs

namespace GGJ21 {
    /// <summary>
    /// Moves the camera in the XZ plane from the Horizontal and Vertical input axes, keeping its
    /// height.
    /// </summary>
    public class CCamera : MonoBehaviour {
        [SerializeField]
        public float Speed;
        public float Smooth;

        /* Update is called once per frame */
        void Update() {
            float hInput = Input.GetAxis("Horizontal");
            float vInput = Input.GetAxis("Vertical");

            // The target is Speed units ahead per unit of input. It is rebuilt from the current
            // position every frame, so it moves along with the camera.
            float xMove = hInput * Speed;
            float zMove = vInput * Speed;

            Vector3 finalPosition = new Vector3(transform.position.x + xMove, transform.position.y, transform.position.z + zMove);
            // Lerp covers only a fraction of the gap each frame. Example: Speed 1, full input,
            // Smooth 5 and a 0.02 s frame give a 0.1 fraction of a 1-unit gap, so the camera moves
            // 0.1 units.
            transform.position = Vector3.Lerp(transform.position, finalPosition, Time.deltaTime * Smooth);
        }
    }
}
///GGJ21/Scripts/CConstants.cs
namespace GGJ21 {
    /* CConstants */
    public class CConstants {
        // Tags
        public const string TAG_DISTRACTION = "Distraction";
        /// <summary>
        /// Tag strings; they must match the tags set on objects in the editor exactly for tag
        /// checks to succeed.
        /// </summary>
        public const string TAG_GOAL = "Goal";
    }
}
///Scripts/CDetectCollision.cs

namespace GGJ21 {
/// <summary>
/// Passes trigger entries on this object's collider to the CEnemy on ObjectToNotify, so a detection
/// trigger can sit on a separate object from the enemy.
/// </summary>
public class CDetectCollision : MonoBehaviour
{
    public GameObject ObjectToNotify;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnTriggerEnter(Collider other)
    {
        // ObjectToNotify must be assigned, or GetComponent throws; a target without a CEnemy is
        // silently skipped.
        CEnemy enemy = ObjectToNotify.GetComponent<CEnemy>();
        if(enemy != null)
        {
            // The enemy only reacts if the entering collider carries a CMinion; see
            // CEnemy.TriggerEnter.
            enemy.TriggerEnter(other);
        }
       
    }
}
}
///GGJ21/Scripts/CDistraction.cs

namespace GGJ21 {
	/// <summary>
	/// Inspector data describing a distraction; the shown methods have empty bodies.
	/// </summary>
	public class CDistraction : MonoBehaviour {
		public CDistractionType type;
		public float duration;
		public float pushDistance;
		public bool mustActivate;

		void Start () {
		}
		
		void Update () {
		}

        public void OnMinionDistracted(CMinion minion) {

        }
	}
}
/* CEgg.cs */

namespace GGJ21 {
    /// <summary>
    /// Spawns one minion beside itself, no matter how often SpawnMinion is called.
    /// </summary>
    public class CEgg : MonoBehaviour {
        private bool alreadySpawned = false;
        // Start is called before the first frame update
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }

        public void SpawnMinion() {
            // The flag limits each egg to one minion; later calls do nothing.
            if (!alreadySpawned) {
                // The minion appears 1.5 units along world +X from the egg.
                CMinionManager.Inst.SpawnMinion(transform.position + Vector3.right * 1.5f, "Minion");
                alreadySpawned = true;
            }
        }
    }
}
///GGJ21/Scripts/CEnemy.cs

namespace GGJ21 {
/// <summary>
/// Enemy with a small state machine: it wanders, chases the closest living minion within
/// attackDetectRange, attacks on a cooldown, and stops when its health runs out.
/// </summary>
public class CEnemy : MonoBehaviour {

    //Drag in inspector
    public float health;
    public float strength;
    public float speedWander;
    public float destinationTolerance;
    public float wanderDistance;
    public float attackDetectRange;
    /// <summary>
    /// Seconds between attacks; timeSinceAttack is compared with it in InAttack.
    /// </summary>
    public float attackCD;
    private CAudioFX fX;

    //for debug
    private int state = STATE_STAND;
    /// <summary>
    /// STATE_STAND and STATE_DIE have no case in Update's switch, so an enemy in either state does
    /// nothing there.
    /// </summary>
    private const int STATE_STAND = 0;
    private const int STATE_WANDER = 1;
    private const int STATE_GO_TARGET = 2;
    private const int STATE_ATTACK = 3;
    private const int STATE_DIE = 4;

    private Vector3 WanderDestination;
    private NavMeshAgent agent;
    private CMinion minionToAttack;

    private bool isAttackingMinion = false;
    private float timeSinceAttack;
    public bool isDead = false;
    private Animator anim;
    /// <summary>
    /// Euler angles that Update turns toward; LookAt sets them, and entering wander resets them to
    /// zero.
    /// </summary>
    private Vector3 lookEulerAngles = new Vector3();
    private Rigidbody body;
    public float rotationSpeed;

    // Start is called before the first frame update
    void Start() {
        // Runs before the components are fetched, but the wander case of SetState only touches
        // lookEulerAngles, so no null component is used.
        SetState(STATE_WANDER);
        agent = GetComponent<NavMeshAgent>();
        anim = GetComponentInChildren<Animator>();
        body = GetComponent<Rigidbody>();
        fX = GetComponent<CAudioFX>();
    }

    // Update is called once per frame
    void Update() {
        // A zero lookEulerAngles means no rotation is wanted.
        if(lookEulerAngles != Vector3.zero) 
        {
            // Slerp moves part of the way each frame, so a larger rotationSpeed turns the enemy
            // faster toward the target angles.
            body.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.Euler(lookEulerAngles), Time.deltaTime * rotationSpeed);
        }

        switch (state) {
            case STATE_WANDER:
                InWander();
                break;
            case STATE_GO_TARGET:
                InGoTarget();
                break;
            case STATE_ATTACK:
                InAttack();
                break;
        }
    }

    /// <summary>
    /// Every frame it picks a new random point once the old one is reached, then checks for
    /// minions. A minion in range always wins over wandering.
    /// </summary>
    void InWander() {
        if (ReachDestination()) {
            GenerateNewWanderDestination();
        }

        // Searches a sphere of attackDetectRange around the enemy; null means no living minion is
        // in range.
        CMinion minionOnTheWay = GetClosestMinion();
        if (minionOnTheWay != null) {
            minionToAttack = minionOnTheWay;
            isAttackingMinion = true;
            SetDestination(minionToAttack.transform.position);
            SetState(STATE_GO_TARGET);
        } else {
            // The wander speed is set only here; chase states keep whatever speed the agent
            // already has.
            agent.speed = speedWander;
            SetDestination(WanderDestination);
        }
    }

    /// <summary>
    /// The path is re-aimed at the minion's current position each frame, so the chase follows a
    /// moving minion until the agent reports arrival.
    /// </summary>
    void InGoTarget() {
        if (ReachDestination()) {
            SetState(STATE_ATTACK);
        } else {
            if (isAttackingMinion) {
                SetDestination(minionToAttack.transform.position);
            }
        }
    }

    void InAttack() {
        // A minion that walks out of attackDetectRange is chased again instead of being hit from
        // afar.
        if (isAttackingMinion && Vector3.Distance(minionToAttack.transform.position, transform.position) > attackDetectRange) {
            SetDestination(minionToAttack.transform.position);
            SetState(STATE_GO_TARGET);
            return;
        }
        // Cooldown timer; since entering attack sets it to attackCD, the first hit lands on the
        // first attack frame.
        timeSinceAttack += Time.deltaTime;
        if(timeSinceAttack >= attackCD) {
            Attack();
        }

        // Turning is requested only while a minion is the target; lookEulerAngles keeps its last
        // value otherwise.
        if (isAttackingMinion) {
            LookAt(minionToAttack.transform.position);
        }
    }

    void LookAt(Vector3 target) {
        // The target's height is replaced with the enemy's, so the enemy only turns around the Y
        // axis. Example: a target at (3, 5, 4) seen from (0, 0, 0) gives direction (3, 0, 4).
        Vector3 directionToFace = GetVector3WithFixedY(target, transform.position.y)  - transform.position;
        lookEulerAngles = Quaternion.LookRotation(directionToFace).eulerAngles;
    }

    Vector3 GetVector3WithFixedY (Vector3 vectorToFix, float y) 
    {
        return new Vector3(vectorToFix.x, y, vectorToFix.z);
    }

    /// <summary>
    /// A dead target sends the enemy back to wandering; otherwise it plays the attack trigger and
    /// sound and deals damage. The timer resets in both cases.
    /// </summary>
    void Attack() {
        if (isAttackingMinion) {
            if (minionToAttack.isDead) {
                SetState(STATE_WANDER);
            } else {
                anim.SetTrigger("Attack");
                fX.play();
                minionToAttack.GetDamage(this);
            }
        }
        timeSinceAttack = 0;
    }

    public void GetDamage(CMinion minion) {
        // Damage is the minion's base attack times its multiplier. Example: 10 × 1.5 takes 15 from
        // health.
        health -= (minion.Params.AttackDamage * minion.AttackMultiplier);
        // The isDead check makes Die run once, even if more hits arrive after health drops to 0 or
        // below.
        if(health <= 0 && !isDead) {
            Die();
        }
    }

    void Die() {
        isDead = true;
        agent.isStopped = true;
        // Shrinks the enemy to 80% of its current scale over 0.7 s.
        LeanTween.scale(gameObject, transform.localScale * 0.8f, 0.7f);
        SetState(STATE_DIE);
    }

    void GenerateNewWanderDestination() {
        // A random spot anywhere within a sphere of radius wanderDistance around the enemy, so y
        // can change too.
        WanderDestination = transform.position + UnityEngine.Random.insideUnitSphere * wanderDistance;
    }

    /// <summary>
    /// Picks the nearest living minion among the colliders in range. Starting from float.MaxValue
    /// lets the first living minion always be taken.
    /// </summary>
    CMinion GetClosestMinion() {
        Collider[] listInRange = Physics.OverlapSphere(transform.position, attackDetectRange);
        float closestDistance = float.MaxValue;
        CMinion minion = null;
        // Colliders without a CMinion, such as terrain or other enemies, are skipped.
        foreach(Collider character in listInRange) {
            CMinion currentMinion = character.gameObject.GetComponent<CMinion>();
            if (currentMinion != null) {
                if (!currentMinion.isDead) {
                    if (Mathf.Abs(Vector3.Distance(character.transform.position, transform.position)) < closestDistance) {
                        minion = currentMinion;
                        closestDistance = Vector3.Distance(character.transform.position, transform.position);
                    }
                }
            }
        }

        return minion;
    }

    /// <summary>
    /// Arrival when the path is computed and either within stoppingDistance with no path or no
    /// speed, or beyond stoppingDistance but closer than destinationTolerance.
    /// </summary>
    bool ReachDestination() {
        // Check if we've reached the destination
        if (!agent.pathPending) {
            if (agent.remainingDistance <= agent.stoppingDistance) {
                if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f) {
                    return true;
                }
            } else if (agent.remainingDistance < destinationTolerance) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Called by CDetectCollision. It only replaces minionToAttack; the state and isAttackingMinion
    /// stay as they were.
    /// </summary>
    public void TriggerEnter(Collider other)
    {
        CMinion minion = other.GetComponent<CMinion>();
        if(minion != null)
        {
            minionToAttack = minion;
        }
    }

    /// <summary>
    /// Clears isStopped and re-enables the agent before setting the destination, so an agent that
    /// was halted moves again.
    /// </summary>
    void SetDestination (Vector3 position) {
        agent.isStopped = false;
        agent.enabled = true;
        agent.SetDestination(position);
    }

    /// <summary>
    /// Only wander and attack need setup on entry; every state is stored as given.
    /// </summary>
    void SetState(int newState) {
        switch (newState) {
            case STATE_WANDER:
                // A zero lookEulerAngles stops the turning in Update, so a wandering enemy keeps
                // the rotation it last had.
                lookEulerAngles = Vector3.zero;
                break;
            case STATE_ATTACK:
                // Starting the timer at attackCD makes the first attack happen as soon as the
                // enemy reaches its target, instead of after a full cooldown.
                timeSinceAttack = attackCD;
                break;
        }
       
        state = newState;
    }
}
}
/* CEnemyManager.cs */

namespace GGJ21 {
    /// <summary>
    /// Scene singleton that holds the enemies list, filled in the inspector.
    /// </summary>
    internal class CEnemyManager : MonoBehaviour {
        /* Singleton */
        public static CEnemyManager Inst;
        public List<GameObject> enemies;

        /* Awake, singleton */
        private void Awake() {
            // A second manager destroys its GameObject, so Inst keeps pointing at the first.
            if (Inst == null) {
                Inst = this;
            } else if (Inst != this)
                Destroy(gameObject);
        }
    }
}
/* ///GGJ21/Scripts/CFamiliar.cs */

namespace GGJ21 {
    /// <summary>
    /// Helper that walks to a minion, makes it follow, then returns to the player and destroys
    /// itself.
    /// </summary>
    public class CFamiliar : MonoBehaviour {
        /// <summary>
        /// Turns on Log output; the field name hides UnityEngine.Debug inside this class, hence the
        /// full name in Log.
        /// </summary>
        public bool Debug;
        public CFamiliarParameters Params;
        public NavMeshAgent Agent;
        public bool IsGoingBackToPlayer;
        public GameObject Destination;

        /// <summary>
        /// Set before Destroy. Destroy takes effect at the end of the frame, so this stops
        /// UpdateDestination from running on the object being removed.
        /// </summary>
        private bool destroying;

        /// <summary>
        /// Conditional("DEBUG") removes every call to Log, arguments included, from builds without
        /// the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void Log(string msg, params object[] args) {
            if (Debug)
                UnityEngine.Debug.LogFormat(msg, args);
        }

        // Start is called before the first frame update
        void Start() {
            /* Set agent */
            Agent = GetComponent<NavMeshAgent>();
            // Speed comes from the shared CFamiliarParameters asset, so every familiar using that
            // asset moves at the same speed.
            Agent.speed = Params.Speed;
        }

        // Update is called once per frame
        void Update() {
            /* If destination set */
            if(HasArrivedAtDestination()) {
                // IsGoingBackToPlayer picks the leg: out to the minion, or back to the player.
                if (!IsGoingBackToPlayer) {
                    FoundMinion();
                } else {
                    FoundPlayer();
                }
            }

            /* Update path */
            if(!destroying)
                UpdateDestination();
        }

        /// <summary>
        /// Setting the destination also sets the agent's path at once, instead of waiting for the
        /// next Update.
        /// </summary>
        public void SetNewDestination(GameObject destination) {
            Destination = destination;
            UpdateDestination();
        }

        private void UpdateDestination() {
            if(Destination != null) {
                Agent.SetDestination(Destination.transform.position);
            }
        }

        /// <summary>
        /// Unlike CEnemy, the Params.RemainingDistance check also runs inside stoppingDistance, so
        /// a familiar still moving within both distances counts as arrived.
        /// </summary>
        private bool HasArrivedAtDestination() {
            // Check if we've reached the destination
            if (!Agent.pathPending) {
                if (Agent.remainingDistance <= Agent.stoppingDistance) {
                    if (!Agent.hasPath || Agent.velocity.sqrMagnitude == 0f) {
                        return true;
                    }
                }
                if (Agent.remainingDistance < Params.RemainingDistance) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Assumes Destination has a CMinion; the minion is told to follow this familiar, which
        /// then heads for CGameManager.Inst.Player.
        /// </summary>
        private void FoundMinion() {
            IsGoingBackToPlayer = true;
            Destination.GetComponent<CMinion>().FollowFamiliar(gameObject);
            SetNewDestination(CGameManager.Inst.Player);
        }

        private void FoundPlayer() {
            destroying = true;
            Destroy(gameObject);
        }
    }
}
/* CFamiliarParameters.cs */

namespace GGJ21 {
    /// <summary>
    /// Lets parameter assets be made from the editor's Create menu, so several familiars can share
    /// one set of values.
    /// </summary>
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/CFamiliarParametersScriptableObject", order = 1)]
    public class CFamiliarParameters : ScriptableObject {
        public float Speed;
        /// <summary>
        /// Distance below which a familiar counts as arrived, checked in HasArrivedAtDestination.
        /// </summary>
        public float RemainingDistance;
    }
}
/* ///GGJ21/Scripts/CFood.cs */

namespace GGJ21 {
public class CFood : MonoBehaviour
{
    public float health;
    public float currentHealth;
    public bool isFull;
    public bool isBlocked;

    void Start()
    {
        // Random.Range with int arguments excludes the maximum, so health is a whole number from
        // 100 to 149.
        health = UnityEngine.Random.Range(100, 150);
        currentHealth = health;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Eat(float strength)
    {
        // Health can fall below zero; nothing in this class clamps it or changes isFull.
        currentHealth -= strength;
    }

    public void StartEating()
    {
        // isBlocked marks the food as being eaten; StopEating clears it. Neither call counts
        // callers.
        isBlocked = true;
    }

    public void StopEating()
    {
        isBlocked = false;
    }
}
}
/* CGameManager.cs */

namespace GGJ21 {
/// <summary>
/// Drives one level: fades in at start, listens for the player reaching the goal, watches for all
/// minions being lost, and shows the summary screen after a white fade.
/// </summary>
public class CGameManager : MonoBehaviour {
    public static CGameManager Inst;

    public GameObject Player;

    private bool gameEnded;
    /// <summary>
    /// Seconds since this manager started; the loss check waits 4 s so minions have time to appear.
    /// </summary>
    private float timeSinceGameStart;

    /// <summary>
    /// Awake() ///
    /// </summary>
    private void Awake() {
        // Singleton
        if (Inst == null) {
            Inst = this;
        } else if (Inst != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Start() ///
    /// </summary>
    private void Start() {
        // Fade from black to normal
        CLevelHandler.Inst.FadeFromBlack(2f);
        // Get player to add event to listen fcor win
        Player.GetComponent<CPlayer>().OnReachGoal.AddListener(ReachGoal);
    }

    /// <summary>
    /// Every frame ///
    /// </summary>
    private void Update() {
        // Uses scaled time, so a paused timeScale also pauses the grace period.
        timeSinceGameStart += Time.deltaTime;

        if (timeSinceGameStart >= 4) {
            // Each frame with no found living minions after 4 s starts another check coroutine.
            // The gameEnded flag keeps GameOver to a single fade.
            if(CMinionManager.Inst.GetFoundAliveMinions().Any() == false) {
                StartCoroutine(CheckLostMinions());
            }
        }
    }

    /// <summary>
    /// Re-checks after 3 s, so a moment with no found minions only ends the game if it lasts.
    /// </summary>
    IEnumerator CheckLostMinions() {
        yield return new WaitForSeconds(3);
        if (CMinionManager.Inst.GetFoundAliveMinions().Any() == false) {
            GameOver();
        }
    }

    /// <summary>
    /// Player reach goal ///
    /// </summary>
    private void ReachGoal() {
        // gameEnded is set both when winning and when losing, so whichever fade starts first blocks
        // the other from starting.
        if (!gameEnded) {
            gameEnded = true;
            CLevelHandler.Inst.FadeToWhite(3f, OnWhiteEnded);
        }
    }

    /// <summary>
    /// Runs when the white fade ends: the overlay fades back out, then the summary panel is shown,
    /// faded in and filled with the counts.
    /// </summary>
    private void OnWhiteEnded() {
        // Fade from white
        CLevelHandler.Inst.FadeFromWhite(1f);
        // Returns a list; only the first match is shown, and nothing is shown if none is found.
        List<CanvasGroup> results = CGameUI.Inst.FindInCanvas<CanvasGroup>("Summary", true);
        if (results.Count > 0) {
            results[0].gameObject.SetActive(true);
            FadeInSummary(results[0]);
        }

        int lostMinions = CMinionManager.Inst.GetLostMinions().Count();
        int foundMinions = CMinionManager.Inst.GetFoundMinions().Count();
        string lostMinionsString = "None";
        // Zero lost minions reads as "None". Example: 3 found and 0 lost gives "3 slimes found"
        // and "None got lost in the wild...".
        if (lostMinions > 0)
            lostMinionsString = lostMinions.ToString();
        string message = "Destination Reached\n" +
            foundMinions.ToString() + " slimes found\n" + 
            lostMinionsString + " got lost in the wild..." +
            "\n\nThanks for playing!";
        CGameUI.Inst.SetTextMeshPro("SummaryText", message);
    }

    /// <summary>
    /// Game lost ///
    /// </summary>
    private void GameOver() {
        if (!gameEnded) {
            gameEnded = true;
            CLevelHandler.Inst.FadeToWhite(3f, OnWhiteEndedGameOver);
        }
    }

    /// <summary>
    /// Same summary steps as OnWhiteEnded, but with a fixed loss message and no counts.
    /// </summary>
    private void OnWhiteEndedGameOver() {
        // Fade from white
        CLevelHandler.Inst.FadeFromWhite(1f);
        List<CanvasGroup> results = CGameUI.Inst.FindInCanvas<CanvasGroup>("Summary", true);
        if (results.Count > 0) {
            results[0].gameObject.SetActive(true);
            FadeInSummary(results[0]);
        }
        CGameUI.Inst.SetTextMeshPro("SummaryText", "All minions were lost...");
    }

    /// <summary>
    /// Fade the summary in through the state machine ///
    /// </summary>
    private void FadeInSummary(CanvasGroup summary) {
        // A new context per summary. SetState runs before AddStateMachine, so the context has a
        // state when it is first updated, and OnEnter sets the panel's alpha to 0 right away.
        CStateCanvasGroup fadeIn = new CStateCanvasGroup();
        fadeIn.CanvasGroup = summary;
        // The panel fades in over 1 s, at the same time as the 1 s white overlay fades out.
        fadeIn.Duration = 1f;
        fadeIn.SetState(new CStateCanvasGroupIncreaseAlpha());
        CStateMachinesManager.Inst.AddStateMachine(fadeIn);
    }

    /// <summary>
    /// Click to go back to the menu ///
    /// </summary>
    public void OnClickBackToMenu() {
        // Loads "Menu" once a 2 s black fade ends. If another fade-to is running, the load is not
        // queued.
        CLevelHandler.Inst.FadeToScene("Menu", 2f);
    }

    /// <summary>
    /// Click to restart current level ///
    /// </summary>.
    public void OnClickPlayAgain() {
        // Reloads the current scene at once, with no fade.
        CLevelHandler.Inst.ResetActiveScene();
    }
}
}
