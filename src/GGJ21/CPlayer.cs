using UnityEngine;
using UnityEngine.Events;

namespace GGJ21 {
    /// <summary>
    /// The player: moves with the axes, carries the seeds harvested from plants, punches lost
    /// minions back and announces when it reaches the goal.
    /// </summary>
    public class CPlayer : MonoBehaviour {
        public float Speed;
        public float Seeds;
        public UnityEvent OnReachGoal = new UnityEvent();

        private CAudioFX fx;

        // Start is called before the first frame update
        void Start() {
            fx = GetComponent<CAudioFX>();
        }

        // Update is called once per frame
        void Update() {
            float hInput = Input.GetAxis("Horizontal");
            float vInput = Input.GetAxis("Vertical");

            transform.position += new Vector3(hInput, 0, vInput) * Speed * Time.deltaTime;
        }

        private void OnTriggerEnter(Collider other) {
            if (other.CompareTag(CConstants.TAG_GOAL)) {
                OnReachGoal.Invoke();
            }
        }

        public void TakeSeeds(float seeds) {
            Seeds += seeds;
        }

        public void Punch(CMinion minion) {
            fx.play();
        }
    }
}
