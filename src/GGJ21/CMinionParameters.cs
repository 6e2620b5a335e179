/*
 * ScriptableObject asset holding the tuning values shared by every CMinion that references it;
 * CreateAssetMenu adds an editor menu entry for creating one. Distances are in world units,
 * cooldowns in seconds, and speeds are assigned to NavMeshAgent.speed. Probability fields are
 * compared with an integer roll from 0 to 99 using <=, so a value P gives a (floor(P)+1)% chance.
 */
using UnityEngine;

namespace GGJ21 {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/CMinionParametersScriptableObject", order = 1)]
    public class CMinionParameters : ScriptableObject {
        /// <summary>
        /// Search radius for food around the minion.
        /// </summary>
        public float Radius;
        public float StartStrength;
        public float ChewCD;
        public float StrengthIncrease;
        public float LostDistance;
        public float SpeedFollowPlayer;
        public float SpeedFollowFamiliar;
        public float SpeedWander;
        public float WanderDistance;   
        public float DestinationTolerance;   
        public float FoodDestinationTolerance;   
        public float ProbabilityToScare;
        public float ProbabilityToAttract;
        public float ProbabilityToStun;
        public float SpeedGoEvent;
        public float SpeedRunScared;
        public float SpeedGoingFood;
        public float RotationSpeed;
        public float EvaluateWanderCD;
        public float WanderCD;
        public float ProbabilityWander;
        public float PlayerTouchDistance;
        public float StartHealth;
        public float AttackCD;
        public float AttackDamage;
        /// <summary>
        /// Used both to find enemies while following and to break off an attack when the target
        /// moves farther away.
        /// </summary>
        public float AttackDetectRange;
    }
}
