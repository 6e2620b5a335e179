// Stand-in for the Unity engine's navigation agent: no navmesh, it walks straight toward its
// destination on x and z at its speed, stopping within its stopping distance. A step that
// reaches the stopping distance arrives: the agent stays there, still and within it, until
// another destination is set.
using System;

namespace UnityEngine.AI {
    public class NavMeshAgent : Behaviour {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public Vector3 velocity;

        private Vector3? destination;
        private bool arrived;

        public bool pathPending {
            get { return false; }
        }

        public bool hasPath {
            get { return destination.HasValue; }
        }

        /// Infinity until a destination is set; then the distance left on x and z.
        public float remainingDistance {
            get {
                if (!destination.HasValue) {
                    return float.PositiveInfinity;
                }
                Vector3 offset = destination.Value - transform.position;
                float distance = (float)Math.Sqrt(offset.x * offset.x + offset.z * offset.z);
                return arrived ? Math.Min(distance, stoppingDistance) : distance;
            }
        }

        public bool SetDestination(Vector3 target) {
            arrived = arrived && destination == target;
            destination = target;
            return true;
        }

        internal void Move(float deltaTime) {
            float remaining = remainingDistance;
            if (isStopped || !destination.HasValue || remaining <= stoppingDistance) {
                velocity = Vector3.zero;
                return;
            }
            Vector3 offset = destination.Value - transform.position;
            var direction = new Vector3(offset.x, 0, offset.z) / remaining;
            float step = Math.Min(speed * deltaTime, remaining - stoppingDistance);
            arrived = step == remaining - stoppingDistance;
            transform.position += direction * step;
            velocity = direction * (step / deltaTime);
        }
    }
}
