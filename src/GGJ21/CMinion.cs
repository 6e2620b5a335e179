/*
 * Runs one minion's behaviour as an integer state machine ticked from Update: following the
 * player, wandering, going to and eating food, reacting to attract, scare and stun distractions,
 * chasing and hitting enemies, and dying. SetState performs each state's entry work (timers, agent
 * destination, facing), and the In* method for the current state runs every frame and decides the
 * next transition. Distractions that enter the trigger are only stored in currentDistraction; they
 * take effect the next time InFollowPlayer runs. isLost is recomputed every frame from distance to
 * the player, and tuning comes from the shared CMinionParameters asset.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using UnityEngine.AI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace GGJ21 {
    public class CMinion : MonoBehaviour {
        /// <summary>
        /// Raised by 0.2 on each Upgrade.
        /// </summary>
        public float AttackMultiplier = 1.0f;
        /// <summary>
        /// Amount passed to CFood.Eat on each chew; grows by StrengthIncrease for every food this
        /// minion finishes.
        /// </summary>
        public float currentStrength;
        private float timeSinceChew;
        public bool isLost;

        private NavMeshAgent agent;
        private GameObject assignedFamiliar;
        private CAudioFX fx;

        /// <summary>
        /// Holds one of the STATE_ constants. It is public and is written directly by
        /// FollowFamiliar, which skips SetState's entry work.
        /// </summary>
        public int State;
        const int STATE_IDLE = 0;
        const int STATE_FOLLOW_PLAYER = 1;
        const int STATE_GO_EAT = 2;
        const int STATE_EATING = 3;
        const int STATE_GO_EVENT = 4;
        const int STATE_GO_WAIT_EVENT = 5;
        const int STATE_FOLLOW_FAMILIAR = 6;
        const int STATE_WANDER = 7;
        const int STATE_SCARED = 8;
        const int STATE_STUNNED = 9;
        const int STATE_DIE = 10;
        const int STATE_ATTACK_ENEMY = 11;
        const int STATE_GO_ENEMY = 12;

        /// <summary>
        /// Food being approached or eaten. Unity's overloaded == makes it compare equal to null
        /// once the food object is destroyed elsewhere, which the eating states check for.
        /// </summary>
        private CFood goingFood;

        // Generalized statistics
        public CMinionParameters Params;

        public bool Debug;

        /// <summary>
        /// Random target for wandering, chosen when the state is entered and again each time it is
        /// reached.
        /// </summary>
        private Vector3 WanderDestination;

        /// <summary>
        /// Accepted distraction, kept until its duration runs out in one of the event states. It is
        /// acted on only from STATE_FOLLOW_PLAYER, and a later accepted distraction overwrites it.
        /// </summary>
        private CDistraction currentDistraction;

        /// <summary>
        /// Shared timer for the wait, stun and scare states; each of those states resets it on
        /// entry.
        /// </summary>
        private float timeInEvent;

        /// <summary>
        /// Euler target for the rotation ease in Update. A zero vector means the rotation is not
        /// touched.
        /// </summary>
        private Vector3 lookEulerAngles;

        private Rigidbody body;

        private Animator anim;

        private float timeSinceEvaluateWander;

        /// <summary>
        /// True when wandering was started by the random ShouldWander roll rather than by being
        /// lost. Such wandering ends after WanderCD, or earlier when the player touches the minion.
        /// </summary>
        private bool forcedWander;
        private float timeInWander;

        public float currentHealth;
        public bool isDead;
        private CEnemy enemyToAttack;
        /// <summary>
        /// Not reset when attacking starts, so the first hit on a new target comes once the
        /// remaining part of AttackCD has passed.
        /// </summary>
        private float timeSinceAttack;

        [Conditional("DEBUG")]
        void Log(string msg, params object[] args) {
            // Log output appears only when the Debug field is set in a DEBUG build.
            if (Debug) {
                UnityEngine.Debug.LogFormat(msg, args);
            }
        }

        [Conditional("DEBUG")]
        void Log<T>(T message) {
            if (Debug) {
                UnityEngine.Debug.Log(message);
            }
        }

        // Start is called before the first frame update
        void Start() {
            fx = GetComponent<CAudioFX>();
            agent = GetComponent<NavMeshAgent>();
            body = GetComponent<Rigidbody>();
            anim = GetComponentInChildren<Animator>();
            // Every minion starts in follow-player. If it spawned far away, the first Update finds
            // it lost and switches it to wander.
            SetState(STATE_FOLLOW_PLAYER);
            currentStrength = Params.StartStrength;
            currentHealth = Params.StartHealth;
        }

        // Update is called once per frame
        void Update() {
            if (lookEulerAngles != Vector3.zero) {
                // Rotation eases toward lookEulerAngles at RotationSpeed per second; a zero
                // lookEulerAngles leaves rotation alone, which wander and scared use to stop
                // turning.
                body.transform.rotation =
                    Quaternion.Slerp(transform.rotation, Quaternion.Euler(lookEulerAngles),
                        Time.deltaTime * Params.RotationSpeed);
            }

            // CheckLost runs before the switch, so each state sees this frame's isLost.
            CheckLost();

            switch (State) {
                case STATE_FOLLOW_PLAYER:
                    InFollowPlayer();
                    break;

                case STATE_WANDER:
                    InWander();
                    break;

                case STATE_FOLLOW_FAMILIAR:
                    InFollowFamiliar();
                    break;

                case STATE_GO_EVENT:
                    InGoEvent();
                    break;

                case STATE_GO_WAIT_EVENT:
                    InWaitEvent();
                    break;

                case STATE_STUNNED:
                    InStunned();
                    break;

                case STATE_SCARED:
                    InScared();
                    break;

                case STATE_GO_EAT:
                    InGoEat();
                    break;

                case STATE_EATING:
                    InEating();
                    break;

                case STATE_ATTACK_ENEMY:
                    InAttackEnemy();
                    break;

                case STATE_GO_ENEMY:
                    InGoEnemy();
                    break;
                
                // A dead minion has no per-frame behaviour, but the rotation ease above still
                // runs.
                case STATE_DIE:
                    break;
            }
        }

        /// <summary>
        /// Entering a distraction's trigger only rolls for acceptance; the reaction waits for
        /// InFollowPlayer.
        /// </summary>
        private void OnTriggerEnter(Collider other) {
            CDistraction distraction = other.GetComponent<CDistraction>();
            if (distraction != null) {
                EvaluateDistraction(distraction);
            }
        }

        /// <summary>
        /// Damage equals the attacker's strength. Reaching zero or below kills the minion once,
        /// because the isDead guard prevents the death tweens from replaying. A minion that
        /// survives drops whatever it was doing, eating included, and targets the attacker.
        /// </summary>
        public void GetDamage(CEnemy who) {
            currentHealth -= who.strength;

            if (currentHealth <= 0) {
                if (!isDead) {
                    Die();
                }
                return;
            }
            
            enemyToAttack = who;
            StopAnimateEating();
            SetState(STATE_ATTACK_ENEMY);
        }

        public void UnfollowFamiliar() {
            assignedFamiliar = null;
            SetState(STATE_FOLLOW_PLAYER);
        }

        /// <summary>
        /// Setting State directly skips SetState; InFollowFamiliar issues a destination every frame
        /// anyway.
        /// </summary>
        public void FollowFamiliar(GameObject familiar) {
            assignedFamiliar = familiar;
            State = STATE_FOLLOW_FAMILIAR;
        }

        /// <summary>
        /// The animator is disabled so the tweens can drive blend shapes 0 to 2 over 2 seconds
        /// while the body shrinks to 80% scale over 0.7 seconds. Dead minions stay in
        /// CMinionManager's list and are filtered there by isDead.
        /// </summary>
        void Die() {
            isDead = true;
            anim.SetBool("IsWalking", false);
            anim.enabled = false;
            LeanTween.value(gameObject, 0, 20.3f, 2.0f).setOnUpdate((float val) => {
                GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(0, val);
            });
            LeanTween.value(gameObject, 0, 100.0f, 2.0f).setOnUpdate((float val) => {
                GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(1, val);
            });
            LeanTween.value(gameObject, 0, 56.6f, 2.0f).setOnUpdate((float val) => {
                GetComponentInChildren<SkinnedMeshRenderer>().SetBlendShapeWeight(2, val);
            });
            LeanTween.scale(gameObject, transform.localScale * 0.8f, 0.7f);


            // The agent stops, and because STATE_DIE never calls SetDestination, it stays stopped.
            StopAgent();
            SetState(STATE_DIE);
        }

        /// <summary>
        /// With no target set, this state does nothing each frame.
        /// </summary>
        void InAttackEnemy() {
            if (enemyToAttack != null) {
                // An enemy out of AttackDetectRange is chased again instead of being hit from afar.
                if (Vector3.Distance(enemyToAttack.transform.position, transform.position) > Params.AttackDetectRange) {
                    SetState(STATE_GO_ENEMY);
                    return;
                }
                // The timer accumulates only while in range. Example: with AttackCD 1 and 0.6
                // seconds already stored, the first hit lands 0.4 seconds after arriving.
                timeSinceAttack += Time.deltaTime;
                if (timeSinceAttack >= Params.AttackCD) {
                    anim.SetTrigger("Attack");
                    fx.play();
                    enemyToAttack.GetDamage(this);
                    timeSinceAttack = 0f;
                }
                // The death check follows the hit, so a killing blow switches to wander in the
                // same frame. Because that wander is not forced, a minion that isn't lost returns
                // to following next frame.
                if (enemyToAttack.isDead) {
                    enemyToAttack = null;
                    SetState(STATE_WANDER);
                    return;
                }

                LookAt(enemyToAttack.transform.position);
            }
        }

        /// <summary>
        /// The agent is stopped every frame while eating. A chew happens once timeSinceChew
        /// strictly exceeds ChewCD.
        /// </summary>
        void InEating() {
            if (goingFood != null) {
                AnimateEating();
                StopAgent();
                timeSinceChew += Time.deltaTime;
                if (timeSinceChew > Params.ChewCD) {
                    Chew();
                }
            }
            else {
                StopAnimateEating();
                SetState(STATE_WANDER);
            }
        }

        void StopAnimateEating() {
            anim.SetBool("IsEating", false);
        }

        void AnimateEating() {
            anim.SetBool("IsEating", true);
        }

        // Estamos yendo hacia la comida
        void InGoEat() {
            // Food that another minion finished on the way is gone: wander, as InEating does.
            if (goingFood == null) {
                SetState(STATE_WANDER);
                return;
            }
            AnimateWalking();
            // The destination is refreshed every frame while walking, so food that moves is
            // tracked, and arrival uses FoodDestinationTolerance instead of DestinationTolerance.
            if (ReachDestination(Params.FoodDestinationTolerance)) {
                SetState(STATE_EATING);
            }
            else {
                agent.speed = Params.SpeedGoingFood;
                SetDestination(goingFood.gameObject.transform.position);
            }
        }
        
        // Estamos asustados
        void InScared() {
            timeInEvent += Time.deltaTime;
            // The escape runs until the distraction's duration passes, measured from entry into
            // the scared state.
            if (timeInEvent >= currentDistraction.duration) {
                currentDistraction = null;
                SetState(STATE_WANDER);
            }
            else {
                // Clearing lookEulerAngles keeps the flee facing set on entry from being turned
                // back toward a target.
                lookEulerAngles = Vector3.zero;
            }
        }

        // Estamos siguiendo al player
        void InFollowPlayer() {
            // Priority order below: lost, then a pending distraction, then nearby food, then a
            // nearby enemy, then the periodic wander roll, and otherwise follow the player.
            AnimateWalking();

            if (isLost) {
                SetState(STATE_WANDER);
                return;
            }
            
            if (currentDistraction != null) {
                StartDistraction(currentDistraction);
            }
            else {
                CFood food = CheckNearestFood();
                if (food != null) {
                    goingFood = food;
                    SetState(STATE_GO_EAT);
                } else {
                    CEnemy enemy = GetClosestEnemy();
                    if (enemy != null) {
                        enemyToAttack = enemy;
                        SetState(STATE_GO_ENEMY);
                    }
                    else {
                        // The timer grows only on frames where nothing else took over. A failed
                        // roll resets it, so the next roll comes another EvaluateWanderCD later; a
                        // successful roll leaves it to SetState.
                        timeSinceEvaluateWander += Time.deltaTime;
                        if (timeSinceEvaluateWander >= Params.EvaluateWanderCD) {
                            if (ShouldWander()) {
                                forcedWander = true;
                                SetState(STATE_WANDER);
                                return;
                            }
                            else {
                                timeSinceEvaluateWander = 0f;
                            }
                        }
                        // The minion faces and walks toward the player's live position every
                        // frame.
                        LookAt(CGameManager.Inst.Player.transform.position);
                        agent.speed = Params.SpeedFollowPlayer;
                        SetDestination(CGameManager.Inst.Player.transform.position);
                    }
                }
            }
        }
        
        // Estamos siguiendo al familiar
        void InFollowFamiliar() {
            if (assignedFamiliar != null) {
                // Follow speed is copied from the familiar's own NavMeshAgent each frame.
                agent.speed = assignedFamiliar.GetComponent<NavMeshAgent>().speed;
                SetDestination(assignedFamiliar.transform.position);
            }
            else {
                if (State == STATE_FOLLOW_FAMILIAR) {
                    SetState(STATE_FOLLOW_PLAYER);
                }
            }
        }

        // Estado de ir hacia el evento
        void InGoEvent() {
            // Arrival switches to waiting, which resets timeInEvent, so the duration counts from
            // arrival rather than from when the distraction was picked up.
            if (ReachDestination(Params.DestinationTolerance)) {
                SetState(STATE_GO_WAIT_EVENT);
            }
            else {
                agent.speed = Params.SpeedGoEvent;
                SetDestination(currentDistraction.transform.position);
            }
        }
        
        // Estado de esperar a que acabe el evento
        void InWaitEvent() {
            timeInEvent += Time.deltaTime;
            if (timeInEvent >= currentDistraction.duration) {
                currentDistraction = null;
                SetState(STATE_WANDER);
            }
        }
        
        // Aturdimiento
        void InStunned() {
            // Only the timer runs here; the stunned state issues no destination of its own.
            timeInEvent += Time.deltaTime;
            if (timeInEvent >= currentDistraction.duration) {
                currentDistraction = null;
                SetState(STATE_WANDER);
            }
        }

        void InWander() {
            // Forced wander ends on whichever comes first: WanderCD elapsing, or the player coming
            // within PlayerTouchDistance, which also triggers CPlayer.Punch and a return to
            // following.
            if (forcedWander) {
                timeInWander += Time.deltaTime;
                if (timeInWander >= Params.WanderCD) {
                    // After forced wander times out, this frame still wanders; on the next frame,
                    // a minion that isn't lost takes the branch below back to following.
                    forcedWander = false;
                }
                else if (Vector3.Distance(CGameManager.Inst.Player.transform.position, transform.position) <= Params.PlayerTouchDistance) {
                    CGameManager.Inst.Player.GetComponent<CPlayer>().Punch(this);
                    forcedWander = false;
                    SetState(STATE_FOLLOW_PLAYER);
                    return;
                }
            }
            else if (!isLost) {
                SetState(STATE_FOLLOW_PLAYER);
                return;
            }

            if (ReachDestination(Params.DestinationTolerance)) {
                // El wander era correr en direcciones aleatorias hasta que le peguen
                GenerateNewWanderDestination();
            }

            // Clearing the look target lets the agent's own steering set the heading while
            // wandering.
            lookEulerAngles = Vector3.zero;
            agent.speed = Params.SpeedWander;
            SetDestination(WanderDestination);
        }

        /// <summary>
        /// No speed is set here, so the agent keeps whatever speed the previous state left it.
        /// </summary>
        void InGoEnemy() {
            if (ReachDestination(Params.DestinationTolerance)) {
                SetState(STATE_ATTACK_ENEMY);
            }
            else {
                SetDestination(enemyToAttack.transform.position);
            }
        }

        /// <summary>
        /// The target is flattened to the minion's own height, so only yaw changes and the body
        /// never tilts toward targets above or below it.
        /// </summary>
        void LookAt(Vector3 target) {
            Vector3 vectorFixedY = GetVector3WithFixedY(target, transform.position.y);
            Vector3 targetDirection = vectorFixedY - transform.position;
            lookEulerAngles = Quaternion.LookRotation(targetDirection).eulerAngles;
        }

        void AnimateWalking() {
            if (ReachDestination(Params.DestinationTolerance)) {
                anim.SetBool("IsWalking", false);
            }
            else {
                anim.SetBool("IsWalking", true);
            }
        }

        bool ShouldWander() {
            // Random.Range with ints excludes the maximum, so the roll is 0 to 99 and the <= test
            // accepts floor(P)+1 values. Example: ProbabilityWander 10 gives an 11% chance per
            // roll, 0 still gives 1%, and 99 or more always wanders.
            var random = Random.Range(0, 100);
            if (random <= Params.ProbabilityWander) {
                return true;
            }
            return false;
        }

        void EvaluateDistraction(CDistraction distraction) {
            switch (distraction.type) {
                case CDistractionType.ATTRACT: {
                    var random = Random.Range(0, 100);
                    // Each type uses the same inclusive 0 to 99 roll as ShouldWander, and
                    // mustActivate bypasses the roll. A rejected distraction leaves any previously
                    // accepted one in place.
                    if (random <= Params.ProbabilityToAttract || distraction.mustActivate) {
                        currentDistraction = distraction;
                    }

                    break;
                }

                case CDistractionType.SCARE: {
                    var random = Random.Range(0, 100);
                    if (random <= Params.ProbabilityToScare || distraction.mustActivate) {
                        currentDistraction = distraction;
                    }

                    break;
                }

                case CDistractionType.STUN: {
                    var random = Random.Range(0, 100);
                    if (random <= Params.ProbabilityToStun || distraction.mustActivate) {
                        currentDistraction = distraction;
                    }

                    break;
                }
            }
        }

        void CheckLost() {
            // Full 3D distance, inclusive, so a minion exactly LostDistance away counts as lost.
            if (Vector3.Distance(transform.position, CGameManager.Inst.Player.transform.position) >=
                Params.LostDistance) {
                isLost = true;
            }
            else {
                isLost = false;
            }
        }

        void StartDistraction(CDistraction distraction) {
            switch (distraction.type) {
                case CDistractionType.ATTRACT:
                    SetState(STATE_GO_EVENT);
                    break;

                case CDistractionType.STUN:
                    SetState(STATE_STUNNED);
                    break;

                case CDistractionType.SCARE:
                    SetState(STATE_SCARED);
                    break;
            }
        }

        void SetDestination(Vector3 position) {
            // Unstopping and enabling the agent here undoes any earlier StopAgent, so every state
            // that sets a destination resumes movement.
            agent.isStopped = false;
            agent.enabled = true;
            agent.SetDestination(position);
        }

        void Chew() {
            // Each chew heals a fixed 20, capped at StartHealth. Example: 90 with StartHealth 100
            // becomes 100, not 110.
            currentHealth += 20f;
            if (currentHealth >= Params.StartHealth) {
                currentHealth = Params.StartHealth;
            }
            timeSinceChew = 0;
            // The bite and the finish check happen together, so the chew that brings the food to
            // zero also ends it.
            goingFood.Eat(currentStrength);
            CheckFoodFinish();
        }

        void CheckFoodFinish() {
            if (goingFood.currentHealth <= 0) {
                IncreaseStrength();
                FoodDestroy();
            }
        }

        void IncreaseStrength() {
            currentStrength += Params.StrengthIncrease;
        }

        void FoodDestroy() {
            // The food is destroyed by whichever minion finishes it. Others eating it see null on
            // their next frame and go wander.
            goingFood.StopEating();
            Destroy(goingFood.gameObject);
            goingFood = null;
        }

        CFood CheckNearestFood() {
            // Only food within Radius is considered, and blocked food is skipped. Ties keep the
            // first collider returned, and with no candidates the result is null.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, Params.Radius);

            float distance = float.MaxValue;
            CFood closestFood = null;
            foreach (Collider col in hitColliders) {
                CFood food = col.gameObject.GetComponent<CFood>();
                if (food != null && !food.isBlocked && Mathf.Abs(Vector3.Distance(col.transform.position, transform.position)) < distance ) {
                    closestFood = food;
                    distance = Vector3.Distance(col.transform.position, transform.position);
                }
            }

            return closestFood;
        }
        
        CEnemy GetClosestEnemy() {
            // Same nearest-pick as food, using AttackDetectRange and skipping dead enemies; this
            // range also decides in InAttackEnemy when the target has moved too far.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, Params.AttackDetectRange);

            float distance = float.MaxValue;
            CEnemy closestEnemy = null;
            foreach (Collider col in hitColliders) {
                CEnemy enemy = col.gameObject.GetComponent<CEnemy>();
                if (enemy != null && !enemy.isDead && Mathf.Abs(Vector3.Distance(col.transform.position, transform.position)) < distance ) {
                    closestEnemy = enemy;
                    distance = Vector3.Distance(col.transform.position, transform.position);
                }
            }

            return closestEnemy;
        }

        /// <summary>
        /// Returns false while a path is still being computed. By default, being inside
        /// stoppingDistance counts as arrival only once the agent has no path or has stopped
        /// moving; outside it, arrival means remainingDistance is below the tolerance. Example:
        /// stoppingDistance 0.5, tolerance 1: remaining 0.8 gives true through the tolerance
        /// branch, while remaining 0.3 and still moving gives false.
        /// </summary>
        bool ReachDestination(float destinationTolerance, bool ignoreStoppingDistance=false) {
            if (!agent.pathPending) {
                if (!ignoreStoppingDistance && agent.remainingDistance <= agent.stoppingDistance) {
                    if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f) {
                        return true;
                    }
                } else {
                    if (agent.remainingDistance < destinationTolerance) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entry work runs first and State is assigned last. STATE_SCARED needs currentDistraction
        /// set, and STATE_GO_EAT and STATE_GO_ENEMY need their targets assigned before the call.
        /// </summary>
        void SetState(int newState) {
            switch (newState) {
                case STATE_WANDER:
                    GenerateNewWanderDestination();
                    timeInWander = 0f;
                    break;

                case STATE_FOLLOW_PLAYER:
                    timeSinceEvaluateWander = 0;
                    break;

                case STATE_GO_WAIT_EVENT:
                    timeInEvent = 0f;
                    break;

                case STATE_STUNNED:
                    timeInEvent = 0;
                    break;

                case STATE_SCARED:
                    timeInEvent = 0;
                    agent.speed = Params.SpeedRunScared;
                    LookAt(currentDistraction.transform.position);
                    // The flee target is pushDistance behind the facing that LookAt just set
                    // toward the distraction, so it runs directly away from the distraction.
                    var fleeTarget = -(Quaternion.Euler(lookEulerAngles) * Vector3.forward) * currentDistraction.pushDistance + transform.position;
                    StopAgent();
                    SetDestination(fleeTarget);
                    break;

                case STATE_GO_EAT:
                    SetDestination(goingFood.gameObject.transform.position);
                    LookAt(goingFood.gameObject.transform.position);
                    break;
                
                case STATE_GO_ENEMY:
                    SetDestination(enemyToAttack.transform.position);
                    break;
            }

            State = newState;
        }

        void StopAgent() {
            agent.isStopped = true;
        }

        Vector3 GetVector3WithFixedY(Vector3 vectorToFix, float y) {
            return new Vector3(vectorToFix.x, y, vectorToFix.z);
        }

        void GenerateNewWanderDestination() {
            // insideUnitSphere gives a point anywhere within WanderDistance around the current
            // position, height included.
            WanderDestination = transform.position + Random.insideUnitSphere * Params.WanderDistance;
        }

        void GoToFood(CFood food) {
            SetState(STATE_GO_EAT);
            goingFood = food;
            // Marking the food blocked makes other minions' CheckNearestFood skip it.
            goingFood.isBlocked = true;
            agent.SetDestination(food.transform.position);
        }
        
        /// <summary>
        /// Each upgrade restores full health as well as raising AttackMultiplier.
        /// </summary>
        public void Upgrade() {
            AttackMultiplier += 0.2f;
            currentHealth = Params.StartHealth;
        }
    }
}
