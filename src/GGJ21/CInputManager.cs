/*
 * Lets the player toggle a food-placing mode, shows a preview object at the ground point under the
 * mouse, and, on a left click within placeFoodRadius of the player, spawns a "Food" object and
 * spends one of the player's seeds. FoodMechanic runs four steps each frame in a fixed order:
 * advance the cooldown timer, handle toggling with F or right click, move or swap the preview,
 * then handle the placing click. The steps share placingFood, foodOnCursor and
 * currentlyPlaceableFood, and the player is always looked up through CGameManager.Inst.Player.
 * Every cursor position is a camera raycast hit with its height replaced by floor.
 */
using UnityEngine;
using System.Diagnostics;

namespace GGJ21 {
    public class CInputManager : MonoBehaviour {
        /// <summary>
        /// Seconds after a placement during which F is ignored. The check uses &lt;=, so F works
        /// only once timeSincePlacedFood is strictly greater than this value.
        /// </summary>
        public float placeFoodCD;
        /// <summary>
        /// Maximum distance from the player's position to the target point, compared with a strict
        /// &lt;, so a point exactly at the radius is out of range. The player's own height is kept
        /// in that distance, so a player above floor gets slightly less horizontal reach.
        /// </summary>
        public float placeFoodRadius;

        public bool placingFood;

        /// <summary>
        /// Preview instance owned by this component. It is destroyed before it is replaced, and it
        /// is nulled whenever the mode ends.
        /// </summary>
        public GameObject foodOnCursor;

        /// <summary>
        /// Last in-range result for the preview. Comparing against it means the preview is
        /// re-instantiated only when the result flips, not on every frame.
        /// </summary>
        public bool currentlyPlaceableFood;
        /// <summary>
        /// Height used for every preview and food position; the raycast hit's own Y is discarded.
        /// </summary>
        public float floor;

        float timeSincePlacedFood;

        /// <summary>
        /// Gates the Log helpers. The field hides the UnityEngine.Debug class inside this class, so
        /// the helpers spell out the full name.
        /// </summary>
        public bool Debug;

        /// <summary>
        /// Because of Conditional, calls to both Log helpers, argument evaluation included, are
        /// removed unless the DEBUG symbol is defined.
        /// </summary>
        [Conditional("DEBUG")]
        void Log(string msg, params object[] args) {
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
            // Starting the timer at the cooldown means the first Update adds deltaTime before the
            // check, so F already works on the first frame.
            timeSincePlacedFood = placeFoodCD;
        }

        // Update is called once per frame
        void Update() {
            FoodMechanic();
        }

        // Lanzar comida

        private void FoodMechanic() {
            // The increment must come before the F check, and the preview update before the click,
            // so that a click places food at this frame's cursor point.
            IncreaseTimeSincePlacedFood();
            CheckActivatePlacingFood();
            CheckDisplayPlacingFood();
            CheckPlaceFood();
        }

        private void CheckDisplayPlacingFood() {
            // The mode can be active without a preview, for example if the F raycast ran but the
            // resource failed to load, so the null check prevents moving a missing object.
            if(placingFood && foodOnCursor != null) {
                CPlayer player = CGameManager.Inst.Player.GetComponent<CPlayer>();
                // With seeds gone mid-placement, the preview is removed instead of updated.
                if (player.Seeds > 0) {
                    var playerPosition = player.transform.position;
                    // Create a ray from the mouse cursor on screen in the direction of the camera.
                    Vector3 cursorScreenPosition = UnityEngine.Input.mousePosition;
                    Ray ray = Camera.main.ScreenPointToRay(cursorScreenPosition);

                    // Create a RaycastHit variable to store the hit data.
                    RaycastHit hit;

                    // When the ray hits nothing, the preview stays where it was last put and
                    // currentlyPlaceableFood is left unchanged.
                    if (Physics.Raycast(ray, out hit,Mathf.Infinity)) {
                        Vector3 newPosition = hit.point;
                        Vector3 finalPosition = new Vector3(newPosition.x, floor, newPosition.z);
                        // Example: player at (0,0,0), floor 0, hit at (3,2,4) flattened to (3,0,4)
                        // gives a distance of 5. With placeFoodRadius 5 the point is not
                        // placeable, because the comparison is strict.
                        bool newCurrentlyPlaceableFood = Vector3.Distance(playerPosition, finalPosition) < placeFoodRadius;
                        bool changed = currentlyPlaceableFood != newCurrentlyPlaceableFood;
                        currentlyPlaceableFood = newCurrentlyPlaceableFood;

                        if (changed) {
                            string resource;
                            if (currentlyPlaceableFood) {
                                resource = "PlacingFood";
                            } else {
                                resource = "UnplaceableFood";
                            }

                            // The preview prefab differs between in-range and out-of-range, so a
                            // change means destroying the old instance and creating the other
                            // prefab at the new point.
                            Destroy(foodOnCursor);
                            foodOnCursor = Instantiate(Resources.Load(resource), finalPosition, Quaternion.identity) as GameObject;
                        } else {
                            foodOnCursor.transform.position = finalPosition;
                        }
                    }
                } else if(player.Seeds <= 0 && placingFood) {
                    RemoveFoodFromCursor();
                }
            }
        }

        private void IncreaseTimeSincePlacedFood() {
            timeSincePlacedFood += Time.deltaTime;
        }

        private void CheckActivatePlacingFood() {
            // F is a toggle: it opens the mode when closed and closes it when open, provided seeds
            // remain.
            if (Input.GetKeyDown(KeyCode.F)) {
                // While on cooldown, F is ignored entirely, including for cancelling an open
                // preview; right click below still cancels.
                if (timeSincePlacedFood <= placeFoodCD) {
                    return;
                }
                CPlayer player = CGameManager.Inst.Player.GetComponent<CPlayer>();
                if (!placingFood && player.Seeds > 0) {
                    var playerPosition = player.transform.position;
                    // Create a ray from the mouse cursor on screen in the direction of the camera.
                    Vector3 cursorScreenPosition = UnityEngine.Input.mousePosition;
                    Ray ray = Camera.main.ScreenPointToRay(cursorScreenPosition);

                    // Create a RaycastHit variable to store the hit data.
                    RaycastHit hit;

                    // If the ray misses, placingFood stays false and no preview exists, so F has
                    // to be pressed again.
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity)) {
                        Vector3 newPosition = hit.point;
                        Vector3 finalPosition = new Vector3(newPosition.x, floor, newPosition.z);
                        float distance = Vector3.Distance(playerPosition, finalPosition);
                        currentlyPlaceableFood = distance < placeFoodRadius;

                        string resource;
                        if (currentlyPlaceableFood) {
                            resource = "PlacingFood";
                        } else {
                            resource = "UnplaceableFood";
                        }

                        // No old preview is destroyed here, because this branch runs only while
                        // placingFood is false, and RemoveFoodFromCursor has already cleared the
                        // reference.
                        foodOnCursor = Instantiate(Resources.Load(resource), finalPosition, Quaternion.identity) as GameObject;
                        placingFood = true;
                    }
                } else if (player.Seeds > 0 && placingFood) {
                    RemoveFoodFromCursor();
                }
            }

            // Right click cancels placement regardless of cooldown.
            if (placingFood && Input.GetMouseButtonDown(1)) {
                RemoveFoodFromCursor();
            }
        }

        private void CheckPlaceFood() {
            if (placingFood) {
                CPlayer player = CGameManager.Inst.Player.GetComponent<CPlayer>();
                var playerPosition = player.transform.position;

                if (Input.GetMouseButtonDown(0) && player.Seeds > 0) {
                    // Create a ray from the mouse cursor on screen in the direction of the camera.
                    Vector3 cursorScreenPosition = UnityEngine.Input.mousePosition;
                    Ray ray = Camera.main.ScreenPointToRay(cursorScreenPosition);

                    // Create a RaycastHit variable to store the hit data.
                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit, Mathf.Infinity)) {
                        Vector3 newPosition = hit.point;
                        Vector3 realPosition = new Vector3(newPosition.x, floor, newPosition.z);

                        // Range is recomputed from this click's hit instead of trusting
                        // currentlyPlaceableFood. A click out of range does nothing and leaves the
                        // mode open.
                        if (Vector3.Distance(playerPosition, realPosition) < placeFoodRadius) {
                            player.Seeds--;
                            Instantiate(Resources.Load("Food"), realPosition, Quaternion.identity);
                            RemoveFoodFromCursor();
                            // Resetting the timer here starts the placeFoodCD window that blocks
                            // the next F press.
                            timeSincePlacedFood = 0f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the mode and drops the preview. Nulling the field stops CheckDisplayPlacingFood
        /// from touching the destroyed object.
        /// </summary>
        private void RemoveFoodFromCursor() {
            placingFood = false;
            Destroy(foodOnCursor);
            foodOnCursor = null;
        }
    }
}
