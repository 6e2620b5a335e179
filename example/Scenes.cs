/*
 * Builds the game's content in code for the Engine. Setup resets the Engine, fixes the random
 * seed, fills the two parameter assets, makes the prefabs and registers one builder per scene
 * before loading "Menu". Each builder creates its root objects through Root, which keeps them
 * inactive and listed in roots; children hang under a root and share its inactivity. Engine.Live
 * skips inactive objects, so no component gets Start or Update before its fields are set. Activate
 * then wakes every listed root together and empties the list for the next scene.
 */
using System.Collections.Generic;
using DalviLia.Framework.Runtime.StateMachine;
using DalviLia.Framework.Runtime.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

namespace GGJ21.Example {
    /// <summary>
    /// What the scene files and the project's assets would hold: the scenes "Menu", "Game" and
    /// "Credits", the prefabs that Resources.Load names and the parameter assets. Each scene
    /// object is made inactive, given its fields, then activated. Art is left out.
    /// </summary>
    public static class Scenes {
        /// <summary>
        /// One asset shared by every minion. CopyFields copies this reference and RemapFields
        /// changes only references into the cloned hierarchy, so clones of the Minion prefab point
        /// at the same instance.
        /// </summary>
        public static CMinionParameters MinionParams;
        public static CFamiliarParameters FamiliarParams;

        /// <summary>
        /// Roots made since the last Activate, waiting to be woken together.
        /// </summary>
        private static readonly List<GameObject> roots = new List<GameObject>();

        public static void Setup() {
            // Reset also destroys the prefabs and forgets the scenes, so Setup can run again from
            // a clean Engine.
            Engine.Reset();
            // A fixed seed makes the random choices repeat from run to run.
            UnityEngine.Random.InitState(21);
            MinionParams = ScriptableObject.CreateInstance<CMinionParameters>();
            MinionParams.Radius = 6;
            MinionParams.StartStrength = 30;
            MinionParams.ChewCD = 0.5f;
            MinionParams.StrengthIncrease = 5;
            MinionParams.LostDistance = 15;
            MinionParams.SpeedFollowPlayer = 3.5f;
            MinionParams.SpeedFollowFamiliar = 6;
            MinionParams.SpeedWander = 2;
            MinionParams.WanderDistance = 4;
            MinionParams.DestinationTolerance = 1;
            MinionParams.FoodDestinationTolerance = 1.2f;
            MinionParams.ProbabilityToScare = 50;
            MinionParams.ProbabilityToAttract = 50;
            MinionParams.ProbabilityToStun = 50;
            MinionParams.SpeedGoEvent = 4;
            MinionParams.SpeedRunScared = 6;
            MinionParams.SpeedGoingFood = 4;
            MinionParams.RotationSpeed = 5;
            MinionParams.EvaluateWanderCD = 5;
            MinionParams.WanderCD = 3;
            MinionParams.ProbabilityWander = 5;
            MinionParams.PlayerTouchDistance = 1.5f;
            MinionParams.StartHealth = 100;
            MinionParams.AttackCD = 1;
            MinionParams.AttackDamage = 10;
            MinionParams.AttackDetectRange = 4;
            FamiliarParams = ScriptableObject.CreateInstance<CFamiliarParameters>();
            FamiliarParams.Speed = 6;
            FamiliarParams.RemainingDistance = 1.5f;

            // The prefab minion is built by the same helper as the scene's lost minion. Root lists
            // it in roots, and Prefab takes it off that list again.
            Prefab("Minion", Minion("Minion", Vector3.zero));
            GameObject food = Root("Food", Vector3.zero);
            food.AddComponent<CFood>();
            food.AddComponent<SphereCollider>().isTrigger = true;
            Prefab("Food", food);
            // Both are bare objects: a name and a transform, no components.
            Prefab("PlacingFood", Root("PlacingFood", Vector3.zero));
            Prefab("UnplaceableFood", Root("UnplaceableFood", Vector3.zero));

            // LoadScene calls these builders after destroying the previous scene's objects, except
            // the ones kept in the DontDestroyOnLoad scene.
            Engine.RegisterScene("Menu", Menu);
            Engine.RegisterScene("Game", Game);
            Engine.RegisterScene("Credits", Credits);
            Engine.LoadScene("Menu");
        }

        private static void Menu() {
            AudioManager();
            Root("LevelHandler", Vector3.zero).AddComponent<CLevelHandler>();
            GameObject menu = Root("Menu", Vector3.zero);
            menu.AddComponent<CMenu>();
            menu.AddComponent<CHomeScreenManager>();
            CCredits credits = menu.AddComponent<CCredits>();
            GameObject creditsPanel = Child(menu, "CreditsPanel", Vector3.zero);
            // The panel starts hidden while MainPanel stays visible. The two lists hand CCredits
            // the objects to hide and the objects to show.
            creditsPanel.SetActive(false);
            credits.thingsToHIde = new List<GameObject> { Child(menu, "MainPanel", Vector3.zero) };
            credits.thingsToShow = new List<GameObject> { creditsPanel };
            Activate("Menu");
        }

        private static void Credits() {
            // Credits builds no AudioManager of its own.
            Root("LevelHandler", Vector3.zero).AddComponent<CLevelHandler>();
            Activate("Credits");
        }

        private static void Game() {
            AudioManager();
            Root("LevelHandler", Vector3.zero).AddComponent<CLevelHandler>();
            Root("StateMachines", Vector3.zero).AddComponent<CStateMachinesManager>();
            CEnemyManager enemyManager = Root("EnemyManager", Vector3.zero).AddComponent<CEnemyManager>();
            CGameManager gameManager = Root("GameManager", Vector3.zero).AddComponent<CGameManager>();
            Root("AudioEvents", Vector3.zero).AddComponent<CAudioEvents>();

            // The ground's top face is at y 0, so y 0.5 sets the player just above it.
            GameObject player = Root("Player", new Vector3(0, 0.5f, 0));
            player.tag = "Player";
            player.AddComponent<CPlayer>().Speed = 5;
            player.AddComponent<SphereCollider>();
            player.AddComponent<CAudioFX>().audioName = "Punch";
            // The GameManager gets the player by reference, not by searching for it.
            gameManager.Player = player;

            GameObject camera = Root("Main Camera", new Vector3(0, 20, 0));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            CCamera cameraPan = camera.AddComponent<CCamera>();
            cameraPan.Speed = 1;
            cameraPan.Smooth = 5;
            // A 200 by 1 by 200 box centred at y -0.5 spans -100 to 100 on x and z, with its top
            // at y 0.
            Root("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

            CInputManager input = Root("InputManager", Vector3.zero).AddComponent<CInputManager>();
            input.placeFoodCD = 1;
            input.placeFoodRadius = 6;
            input.floor = 0.25f;
            Root("MinionManager", Vector3.zero).AddComponent<CMinionManager>();

            // Two plants at x 4 and -4, both at z -3, each with a trigger of radius 1.
            Plant("Plant", new Vector3(4, 0.5f, -3));
            Plant("Plant", new Vector3(-4, 0.5f, -3));

            // The enemy starts 16 units from the player along -z. Its agent's stopping distance of
            // 1 equals its destinationTolerance.
            GameObject enemy = Root("Enemy", new Vector3(0, 0.5f, -16));
            CEnemy enemyScript = enemy.AddComponent<CEnemy>();
            enemyScript.health = 60;
            enemyScript.strength = 10;
            enemyScript.speedWander = 1.5f;
            enemyScript.destinationTolerance = 1;
            enemyScript.wanderDistance = 4;
            enemyScript.attackDetectRange = 5;
            enemyScript.attackCD = 1;
            enemyScript.rotationSpeed = 5;
            enemy.AddComponent<NavMeshAgent>().stoppingDistance = 1;
            enemy.AddComponent<Rigidbody>();
            enemy.AddComponent<SphereCollider>();
            enemy.AddComponent<CAudioFX>().audioName = "Hit";
            // Child sets a world position, so passing the enemy's own position puts Body on the
            // enemy.
            Child(enemy, "Body", enemy.transform.position).AddComponent<Animator>();
            GameObject detector = Child(enemy, "Detector", enemy.transform.position);
            Trigger(detector, 2);
            // The detector's radius-2 trigger reports to the enemy object through ObjectToNotify.
            detector.AddComponent<CDetectCollision>().ObjectToNotify = enemy;
            // The enemy manager's list holds this single enemy.
            enemyManager.enemies = new List<GameObject> { enemy };

            GameObject sign = Root("Sign", new Vector3(0, 0.5f, 6));
            Trigger(sign, 2);
            CSign signScript = sign.AddComponent<CSign>();
            signScript.message = "Lead your slimes to the goal";
            // The text sits at (0, 2, 6), 1.5 above the sign at (0, 0.5, 6).
            signScript.mes = Child(sign, "Text", new Vector3(0, 2, 6)).AddComponent<TextMeshPro>();

            GameObject river = Root("River", new Vector3(-8, 0.5f, 0));
            BoxCollider riverZone = river.AddComponent<BoxCollider>();
            riverZone.isTrigger = true;
            // Centred at (-8, 0.5, 0), the 4 by 2 by 6 box covers x -10 to -6 and z -3 to 3.
            riverZone.size = new Vector3(4, 2, 6);
            CAudioFX riverSound = river.AddComponent<CAudioFX>();
            riverSound.audioName = "River";
            riverSound.stopFadeOutonExit = true;
            riverSound.fadeOutTime = 1;

            GameObject cave = Root("Cave", new Vector3(-8, 0.5f, 10));
            Trigger(cave, 2);
            CAudioFX caveSound = cave.AddComponent<CAudioFX>();
            caveSound.audioName = "Cave";
            caveSound.playOneShot = true;
            caveSound.stopInmediatelyonExit = true;

            // Three distractions 6 apart on x at z -8, one of each type, each with a trigger of
            // radius 1.5 and the same duration and push distance.
            Distraction("Attract", new Vector3(10, 0.5f, -8), CDistractionType.ATTRACT);
            Distraction("Scare", new Vector3(16, 0.5f, -8), CDistractionType.SCARE);
            Distraction("Stun", new Vector3(22, 0.5f, -8), CDistractionType.STUN);

            Root("Egg", new Vector3(-4, 0.5f, 3)).AddComponent<CEgg>();

            // The familiar at (3, 0.5, 3) is given the lost minion at (25, 0.5, 25) as its
            // destination, about 31 units away on x and z.
            GameObject lostMinion = Minion("LostMinion", new Vector3(25, 0.5f, 25));
            GameObject familiar = Root("Familiar", new Vector3(3, 0.5f, 3));
            CFamiliar familiarScript = familiar.AddComponent<CFamiliar>();
            familiarScript.Params = FamiliarParams;
            familiarScript.Destination = lostMinion;
            familiar.AddComponent<NavMeshAgent>();

            GameObject goal = Root("Goal", new Vector3(0, 0.5f, 30));
            goal.tag = "Goal";
            BoxCollider goalZone = goal.AddComponent<BoxCollider>();
            goalZone.isTrigger = true;
            // Centred at (0, 0.5, 30), the 6 by 2 by 2 box covers x -3 to 3 and z 29 to 31.
            goalZone.size = new Vector3(6, 2, 2);

            GameObject ui = Root("UI", Vector3.zero);
            ui.AddComponent<Canvas>();
            ui.AddComponent<CGameUI>();
            GameObject summary = Child(ui, "Summary", Vector3.zero);
            summary.AddComponent<CanvasGroup>();
            // Summary starts hidden. FindInCanvas includes inactive children, so SetTextMeshPro
            // can still set SummaryText while it is hidden.
            summary.SetActive(false);
            Child(summary, "SummaryText", Vector3.zero).AddComponent<TextMeshProUGUI>();
            Activate("Game");
        }

        /// Every sound the scripts and the scenes' CAudioFX name.
        private static void AudioManager() {
            CAudioManager manager = Root("AudioManager", Vector3.zero).AddComponent<CAudioManager>();
            // Each entry is made by Sound; the true ones loop, the rest play once.
            manager.sounds = new[] {
                Sound("Intro Melo", true), Sound("Creditos", true), Sound("Efecto Intro", false),
                Sound("LostParam1", true), Sound("River", true), Sound("Punch", false), Sound("Hit", false),
                Sound("Cave", false)
            };
        }

        private static Sound Sound(string name, bool loop) {
            // Each clip is named after its sound.
            return new Sound { name = name, clip = new AudioClip(name), loop = loop };
        }

        /// <summary>
        /// Used for both the Minion prefab and the scene's lost minion. Every minion gets the
        /// shared MinionParams and an agent stopping at 1.5.
        /// </summary>
        private static GameObject Minion(string name, Vector3 position) {
            GameObject minion = Root(name, position);
            minion.AddComponent<CMinion>().Params = MinionParams;
            minion.AddComponent<NavMeshAgent>().stoppingDistance = 1.5f;
            minion.AddComponent<Rigidbody>();
            minion.AddComponent<SphereCollider>();
            minion.AddComponent<CAudioFX>().audioName = "Hit";
            // Body gets the minion's own world position, so it sits on the minion.
            GameObject body = Child(minion, "Body", position);
            body.AddComponent<Animator>();
            body.AddComponent<SkinnedMeshRenderer>();
            return minion;
        }

        private static void Plant(string name, Vector3 position) {
            GameObject plant = Root(name, position);
            CPlant plantScript = plant.AddComponent<CPlant>();
            plantScript.MinHealth = 50;
            plantScript.MaxHealth = 100;
            plantScript.MinSeedHarvest = 1;
            plantScript.MaxSeedHarvest = 3;
            plantScript.GiveSeedProbability = 50;
            // The plant's trigger of radius 1 comes after its script on the same object.
            Trigger(plant, 1);
        }

        private static void Distraction(string name, Vector3 position, CDistractionType type) {
            GameObject distraction = Root(name, position);
            // Every distraction carries the same tag.
            distraction.tag = CConstants.TAG_DISTRACTION;
            Trigger(distraction, 1.5f);
            CDistraction distractionScript = distraction.AddComponent<CDistraction>();
            distractionScript.type = type;
            distractionScript.duration = 2;
            distractionScript.pushDistance = 4;
            distractionScript.mustActivate = true;
        }

        /// <summary>
        /// A sphere trigger of the given radius on the object itself. The Engine sends trigger
        /// messages only for pairs where at least one collider is a trigger.
        /// </summary>
        private static void Trigger(GameObject go, float radius) {
            SphereCollider trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = radius;
        }

        /// An inactive root object; Activate wakes it once its fields are set.
        private static GameObject Root(string name, Vector3 position) {
            // Made inactive before anything else, so none of its components can run before
            // Activate.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            // Every root goes on this list until Activate or Prefab takes it off.
            roots.Add(go);
            return go;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 position) {
            var go = new GameObject(name);
            // The parent is set first, so the position given is a world position. Children never
            // go on roots; they become live when their root is activated.
            go.transform.SetParent(parent.transform);
            go.transform.position = position;
            return go;
        }

        private static void Prefab(string name, GameObject prefab) {
            // Taken off roots so Activate does not treat it as a scene object.
            roots.Remove(prefab);
            // RegisterPrefab runs first: it takes the whole hierarchy out of the Engine's objects.
            // Activating it afterwards therefore gives it no frames.
            Engine.RegisterPrefab(name, prefab);
            prefab.SetActive(true);
        }

        private static void Activate(string scene) {
            // Prints "scene " and the name on standard output, one line per scene built.
            System.Console.WriteLine("scene " + scene);
            foreach (GameObject go in roots) {
                go.SetActive(true);
            }
            // Clearing the list makes the next scene's Activate wake only the roots made for that
            // scene.
            roots.Clear();
        }
    }
}
