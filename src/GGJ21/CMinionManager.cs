/*
 * Singleton that spawns minion prefabs from Resources and keeps every spawned minion in a list for
 * queries. Start places two "Minion" prefabs 1.5 and 3 units along +X from the player at height
 * 0.5. Each new minion starts flagged as lost, though CMinion recomputes that flag from distance
 * every frame. The query methods return lazy LINQ views, so each enumeration reflects the minions'
 * flags at that moment, and dead minions stay in the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GGJ21 {
    public class CMinionManager : MonoBehaviour {
        public static CMinionManager Inst;
        private List<CMinion> minions;

        private void Awake() {
            // The first instance becomes Inst, and any later duplicate destroys its own
            // GameObject.
            if (Inst == null) {
                Inst = this;
            }
            else if (Inst != this) {
                Destroy(gameObject);
            }
        }

        // Start is called before the first frame update
        void Start() {
            var offset = 1.5f;
            // The list is created in Start, so SpawnMinion can be used only after this Start has
            // run. Start also needs CGameManager.Inst.Player to exist already.
            minions = new List<CMinion>();

            List<(Vector3, string)> PositionsAndResources = new List<(Vector3 position, string resourceName)>();
            PositionsAndResources.Add((new Vector3(CGameManager.Inst.Player.transform.position.x + offset,
                0.5f, CGameManager.Inst.Player.transform.position.z), "Minion"));

            PositionsAndResources.Add((new Vector3(CGameManager.Inst.Player.transform.position.x + (offset * 2),
                0.5f, CGameManager.Inst.Player.transform.position.z), "Minion"));

            SpawnMinions(PositionsAndResources);
        }

        // Update is called once per frame
        void Update() {
        }

        public void SpawnMinions(List<(Vector3 position, string resourceName)> positionsAndResources) {
            foreach (var item in positionsAndResources) {
                SpawnMinion(item.position, item.resourceName);
            }
        }

        public void SpawnMinion(Vector3 position, string resourceName = "Minion") {
            // The resource must be a GameObject prefab carrying a CMinion component.
            CMinion newMinion = ((GameObject) Instantiate(Resources.Load(resourceName), position,
                Quaternion.identity)).GetComponent<CMinion>();
            newMinion.isLost = true;
            minions.Add(newMinion);
        }

        public IEnumerable<CMinion> GetLostMinions() {
            return minions.Where(m => m.isLost);
        }

        public IEnumerable<CMinion> GetFoundMinions() {
            return minions.Where(m => !m.isLost);
        }

        public IEnumerable<CMinion> GetFoundAliveMinions() {
            return minions.Where(m => !m.isLost && !m.isDead);
        }
        
        public void BuyUpgrade() {
            // Found minions include dead ones, so dead minions are upgraded too.
            var foundMinions = GetFoundMinions();
            foreach (var minion in foundMinions) {
                minion.Upgrade();
            }
        }
    }
}
