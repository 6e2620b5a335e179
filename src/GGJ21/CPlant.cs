/*
 * Pickup plant that, the first time a Player-tagged collider stays in its trigger, hands that
 * player a seed amount and destroys itself. Health is rolled between MinHealth and MaxHealth at
 * start.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GGJ21 {
    public class CPlant : MonoBehaviour {
        public float CurrentHealth;
        public float MaxHealth;
        public float MinHealth;
        public float MinSeedHarvest;
        public float MaxSeedHarvest;
        public Double GiveSeedProbability;
        private bool harvested;
        
        // Start is called before the first frame update
        void Start() {
            CurrentHealth = UnityEngine.Random.Range(MinHealth, MaxHealth);
        }

        // Update is called once per frame
        void Update() {
        }

        void OnTriggerStay(Collider other) {
            if (!harvested && other.CompareTag("Player")) {
                // Setting the flag first stops a second harvest, since Destroy takes effect only
                // at the end of the frame and OnTriggerStay can fire again before then.
                harvested = true;
                other.gameObject.GetComponent<CPlayer>().TakeSeeds(GiveSeeds());
                PlantDestroy();
            }
        }
        void TakeDamage(float damage) {
            CurrentHealth -= damage;
        }

        void PlantDestroy() {
            Destroy(gameObject);
        }

        float GiveSeeds() {
            // A float roll from 0 to 100 is rounded to a whole number and compared with a strict
            // <. Example: GiveSeedProbability 30 and a roll of 12.4 rounds to 12, which is below
            // 30, so MinSeedHarvest is returned; any rounded roll of 30 or more returns
            // MaxSeedHarvest.
            if (Math.Round(UnityEngine.Random.Range(0f, 100f), 0) < GiveSeedProbability) {
                return MinSeedHarvest;
            } else {
                return MaxSeedHarvest;
            }
        }
    }
}
