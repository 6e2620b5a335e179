/*
 * Plays through the Game scene. Each test loads it with InGame, then moves things by setting
 * positions or by feeding axis, key, mouse and click commands to Run. It lets time pass and checks
 * minion states, seeds, health, sounds and UI text. Minion states are compared as the integers in
 * the constants below, read from CMinion.State. Scenes.MinionParams is changed in place to force
 * or block random rolls such as wandering or being attracted. Time moves in 0.02 s frames, so
 * "wait 0.04" gives triggers two frames to react.
 */
using System.Linq;
using System.Reflection;
using DalviLia.Framework.Runtime.UI;
using GGJ21.Example;
using TMPro;
using UnityEngine;
using Xunit;

namespace GGJ21.Tests {
    public class GameSceneTests : GameTest {
        /// <summary>
        /// The integer values of CMinion.State for the states these tests check; the values between
        /// them are not used here.
        /// </summary>
        private const int FOLLOW_PLAYER = 1, GO_EAT = 2, EATING = 3, WAIT_EVENT = 5, WANDER = 7, SCARED = 8, STUNNED = 9, DIE = 10, GO_ENEMY = 12;

        [Fact]
        public void GameStartsFadingInWithTwoMinionsBesideThePlayerAndTheMusic() {
            InGame();
            // The two minions start at x 1.5 and 2.9, rounded to one decimal so float drift does
            // not matter.
            Assert.Equal(new[] { 1.5f, 2.9f }, Minions().Select(m => (float)System.Math.Round(m.transform.position.x, 1)));
            Assert.True(FadeImage().enabled);
            // Two frames in, the fade from black has barely begun, so the image is still nearly
            // opaque; the music rises from about 0 to 0.75 within 3.1 s.
            Assert.InRange(FadeImage().color.a, 0.9f, 1f);
            Assert.True(Source("LostParam1").isPlaying);
            Assert.InRange(Source("LostParam1").volume, 0f, 0.01f);
            Run("wait 3.1");
            Assert.Equal(0.75f, Source("LostParam1").volume);
            Assert.False(FadeImage().enabled);
        }

        [Fact]
        public void StartAllSoundsMutedStartsEverySoundAtVolumeZero() {
            InGame();
            // Every sound is then playing at volume 0.
            Run("call CAudioEvents.StartAllSoundsMuted");
            Assert.All(CAudioManager.instance.sounds, sound => {
                Assert.True(sound.source.isPlaying);
                Assert.Equal(0f, sound.source.volume);
            });
        }

        [Fact]
        public void PlayerMovesWithTheAxesAndTheCameraPans() {
            CPlayer player = InGame();
            // One second at axis (1, 0) moves the player 5 units along x; the camera follows to x
            // 5 and stays at height 20.
            Run("axis 1 0", "wait 1", "axis 0 0", "wait 0.1");
            Assert.Equal(new Vector3(5, 0.5f, 0), player.transform.position);
            Assert.Equal(new Vector3(5, 20, 0), Camera.main.transform.position);
        }

        [Fact]
        public void PlantsGiveTheirSeedsToThePlayerAndGo() {
            CPlayer player = InGame();
            CPlant[] plants = FindAll<CPlant>();
            // The two plants get probabilities past each end of the range. Touching the first
            // yields 1 seed, touching the second yields 3 more, and both plants are then gone.
            plants[0].GiveSeedProbability = 101;
            plants[1].GiveSeedProbability = -1;
            player.transform.position = plants[0].transform.position;
            Run("wait 0.06");
            Assert.Equal(1f, player.Seeds);
            player.transform.position = plants[1].transform.position;
            Run("wait 0.06");
            Assert.Equal(4f, player.Seeds);
            Assert.Empty(FindAll<CPlant>());
        }

        [Fact]
        public void FoodIsPlacedWithinReachOnlyAndSpendsASeed() {
            CPlayer player = InGame();
            CInputManager input = Find<CInputManager>();
            player.Seeds = 2;
            // F enters placing mode when the player has seeds, with the placing preview on the
            // cursor.
            Run("key F");
            Assert.True(input.placingFood);
            Assert.Equal("PlacingFood(Clone)", input.foodOnCursor.name);

            // Screen point (320, 480) maps to ground (0, 0.25, 12), out of reach. The preview
            // swaps to the unplaceable prefab, and a click there places nothing and costs no seed.
            Run("mouse 320 480", "wait 0.02");
            Assert.Equal("UnplaceableFood(Clone)", input.foodOnCursor.name);
            Assert.Equal(new Vector3(0, 0.25f, 12), input.foodOnCursor.transform.position);
            Run("click 0");
            Assert.Equal(2f, player.Seeds);
            Assert.True(input.placingFood);
            Assert.Null(Find<CFood>());

            // Screen point (360, 240) maps to (2, 0.25, 0), within reach. The click spends one
            // seed, ends placing mode and leaves exactly one object named like food, since the
            // preview is removed.
            Run("mouse 360 240", "click 0", "wait 0.02");
            Assert.Equal(1f, player.Seeds);
            Assert.False(input.placingFood);
            Assert.Equal(new Vector3(2, 0.25f, 0), Find<CFood>().transform.position);
            Assert.Single(FindAll<Transform>(), t => t.name.EndsWith("Food(Clone)"));
        }

        [Fact]
        public void PlacingNeedsSeedsWaitsOutTheCooldownAndRightClickCancels() {
            CPlayer player = InGame();
            CInputManager input = Find<CInputManager>();
            // With zero seeds F does nothing.
            Run("key F");
            Assert.False(input.placingFood);

            player.Seeds = 2;
            // Pressed again right after placing, F is ignored while the cooldown runs; after 1 s
            // it works again.
            Run("key F", "click 0", "key F");
            Assert.Equal(1f, player.Seeds);
            Assert.False(input.placingFood);
            Run("wait 1", "key F");
            Assert.True(input.placingFood);
            // A right click cancels placing and destroys the preview.
            Run("click 1", "wait 0.02");
            Assert.False(input.placingFood);
            Assert.DoesNotContain(FindAll<Transform>(), t => t.name == "PlacingFood(Clone)");

            Run("key F");
            // Dropping to zero seeds while placing ends placing mode on the next frame.
            player.Seeds = 0;
            Run("wait 0.02");
            Assert.False(input.placingFood);
        }

        [Fact]
        public void MinionsFollowThePlayerAndAreLostWhenLeftBehind() {
            CPlayer player = InGame();
            // After walking 2 s and standing 2 s, both minions follow 1.4 to 2 units from the
            // player.
            Run("axis 0 1", "wait 2", "axis 0 0", "wait 2");
            Assert.All(Minions(), m => {
                Assert.Equal(FOLLOW_PLAYER, m.State);
                Assert.InRange(Vector3.Distance(m.transform.position, player.transform.position), 1.4f, 2f);
            });

            // Jumping 60 units away makes both minions lost and wandering within 0.1 s; touching
            // one of them brings both back to following.
            player.transform.position = new Vector3(0, 0.5f, 60);
            Run("wait 0.1");
            Assert.Equal(2, CMinionManager.Inst.GetLostMinions().Count());
            Assert.All(Minions(), m => Assert.Equal(WANDER, m.State));

            player.transform.position = Minions()[0].transform.position;
            Run("wait 0.1");
            Assert.All(Minions(), m => Assert.Equal(FOLLOW_PLAYER, m.State));
        }

        [Fact]
        public void AWanderingMinionComesBackWhenThePlayerPunchesIt() {
            CPlayer player = InGame();
            // Wandering is forced with a roll every 0.1 s, then blocked again once a minion has
            // started.
            Scenes.MinionParams.ProbabilityWander = 100;
            Scenes.MinionParams.EvaluateWanderCD = 0.1f;
            player.transform.position = new Vector3(0, 0.5f, -5);
            Run("wait 0.2");
            Scenes.MinionParams.ProbabilityWander = -1;
            CMinion minion = Minions()[0];
            Assert.Equal(WANDER, minion.State);
            // Wandering is not the same as being lost.
            Assert.False(minion.isLost);

            // Reaching the minion plays Punch and sends it back to following.
            player.transform.position = minion.transform.position;
            Run("wait 0.02");
            Assert.Equal(FOLLOW_PLAYER, minion.State);
            Assert.True(Source("Punch").isPlaying);
        }

        [Fact]
        public void MinionsEatTheNearestFoodHealAndGrowStronger() {
            CPlayer player = InGame();
            CMinion[] minions = Minions();
            // Health below 100 shows whether eating heals.
            minions[0].currentHealth = 90;
            player.Seeds = 1;
            // The player walks diagonally for 0.7 s and places food at (360, 240). Both minions
            // head for it within 0.1 s and are eating 0.8 s later.
            Run("axis 1 -1", "wait 0.7", "axis 0 0", "key F", "mouse 360 240", "click 0", "wait 0.1");
            Assert.All(minions, m => Assert.Equal(GO_EAT, m.State));
            Run("wait 0.8");
            Assert.All(minions, m => Assert.Equal(EATING, m.State));

            // After 4 s the food is gone, the hurt minion is back to 100, one minion has strength
            // 35 and both follow again.
            Run("wait 4");
            Assert.Null(Find<CFood>());
            Assert.Equal(100f, minions[0].currentHealth);
            Assert.Contains(minions, m => m.currentStrength == 35);
            Assert.All(minions, m => Assert.Equal(FOLLOW_PLAYER, m.State));
        }

        [Fact]
        public void DistractionsAttractScareAndStunThenTheMinionWanders() {
            CPlayer player = InGame();
            CMinion minion = Minions()[0];
            CDistraction[] distractions = FindAll<CDistraction>();

            // The player leads the minions past the attract distraction: they go to it, wait there, then follow again.
            Run("axis 1 0", "wait 2", "axis 0 -1", "wait 2.4", "axis 0 0");
            Assert.All(Minions(), m => {
                Assert.Equal(WAIT_EVENT, m.State);
                Assert.InRange(Vector3.Distance(m.transform.position, distractions[0].transform.position), 0, 1.6f);
            });
            // After another 2.1 s the wait at the distraction is over.
            Run("wait 2.1");
            Assert.All(Minions(), m => Assert.Equal(FOLLOW_PLAYER, m.State));

            // A failed roll without mustActivate is ignored.
            Scenes.MinionParams.ProbabilityToAttract = -1;
            distractions[0].mustActivate = false;
            Distract(distractions[0], minion.transform.position);
            Assert.Equal(FOLLOW_PLAYER, minion.State);

            // A scare behind the minion, which faces the player: it runs away from the scare.
            Vector3 before = minion.transform.position;
            // One unit behind the minion, on the line from the player through it.
            Vector3 behind = before + (before - player.transform.position).normalized;
            Distract(distractions[1], behind);
            Assert.Equal(SCARED, minion.State);
            Run("wait 1");
            // After 1 s it has moved 2 to 4.1 units and is more than 3 from the scare, so it ran
            // away from it.
            Assert.InRange(Vector3.Distance(before, minion.transform.position), 2, 4.1f);
            Assert.True(Vector3.Distance(behind, minion.transform.position) > 3);
            Run("wait 1.1");
            Assert.Equal(FOLLOW_PLAYER, minion.State);

            Run("wait 3");
            before = minion.transform.position;
            // A stunned minion does not move for 1.9 s and is following again by 2.1 s.
            Distract(distractions[2], minion.transform.position);
            Assert.Equal(STUNNED, minion.State);
            Run("wait 1.9");
            Assert.Equal(before, minion.transform.position);
            Run("wait 0.2");
            Assert.Equal(FOLLOW_PLAYER, minion.State);
        }

        /// Puts the distraction at that spot for two frames, then away.
        private void Distract(CDistraction distraction, Vector3 spot) {
            Vector3 home = distraction.transform.position;
            distraction.transform.position = spot;
            Run("wait 0.04");
            distraction.transform.position = home;
            // One more frame after the move back, so leaving is handled before the caller checks.
            Run("wait 0.02");
        }

        [Fact]
        public void EnemyAndMinionsFightUntilTheyDie() {
            InGame(withEnemy: true);
            CEnemy enemy = Find<CEnemy>();
            CMinion[] minions = Minions();
            // Low health on both minions makes the fight end within the 8 s.
            minions[0].currentHealth = minions[1].currentHealth = 25;
            enemy.transform.position = new Vector3(0, 0.5f, -3);
            Run("wait 8");

            // Exactly one minion dies. It shrinks to 0.8 and its second blend shape goes to 100,
            // and the enemy shrinks the same way.
            CMinion dead = minions.Single(m => m.isDead);
            Assert.Equal(DIE, dead.State);
            Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), dead.transform.localScale);
            Assert.Equal(100f, dead.GetComponentInChildren<SkinnedMeshRenderer>().blendShapeWeights[1]);
            Assert.True(enemy.isDead);
            Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), enemy.transform.localScale);
            // The survivor was hit but lived, with 1 to 24 health left.
            Assert.InRange(CMinionManager.Inst.GetFoundAliveMinions().Single().currentHealth, 1, 24);
        }

        [Fact]
        public void AFighterThatWalksAwayIsChasedNotHitFromAfar() {
            InGame(withEnemy: true);
            CEnemy enemy = Find<CEnemy>();
            CMinion minion = Minions()[1];
            enemy.transform.position = new Vector3(0, 0.5f, -3);
            // At 1.1 s the enemy has hit this minion once, for 10.
            Run("wait 1.1");
            Assert.Equal(90f, minion.currentHealth);

            // The minion that the enemy hits walks away: neither hits the other from afar, each chases the other back.
            minion.transform.position = new Vector3(0, 0.5f, 10);
            Run("wait 1");
            // No damage is taken at a distance; the minion heads back to the enemy and the enemy
            // moves toward it, and a hit lands once they meet.
            Assert.Equal(90f, minion.currentHealth);
            Assert.Equal(GO_ENEMY, minion.State);
            Assert.True(enemy.transform.position.z > -1);
            Run("wait 1.5");
            Assert.Equal(80f, minion.currentHealth);
        }

        [Fact]
        public void TheDetectorHandsAMinionToItsEnemy() {
            InGame(withEnemy: true);
            CEnemy enemy = Find<CEnemy>();
            CMinion minion = Minions()[1];
            // The minion is put one unit right of the enemy's child detector. After one frame the
            // enemy's private minionToAttack field, read by reflection, holds it.
            minion.transform.position = enemy.GetComponentInChildren<CDetectCollision>().transform.position + Vector3.right;
            Run("wait 0.02");
            Assert.Same(minion, typeof(CEnemy).GetField("minionToAttack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy));
        }

        [Fact]
        public void TheFamiliarFetchesTheLostMinionAndGoes() {
            CPlayer player = InGame();
            // The scene has a minion named LostMinion that is lost after 1 s. Within 13 more
            // seconds the familiar brings it within 3 units of the player and is itself removed.
            CMinion lost = FindAll<CMinion>().First(m => m.name == "LostMinion");
            Run("wait 1");
            Assert.True(lost.isLost);
            Run("wait 13");
            Assert.Null(Find<CFamiliar>());
            Assert.False(lost.isLost);
            Assert.Equal(FOLLOW_PLAYER, lost.State);
            Assert.InRange(Vector3.Distance(lost.transform.position, player.transform.position), 0, 3);
        }

        [Fact]
        public void EggSpawnsOneMinionAndUpgradesStrengthenFoundMinions() {
            InGame();
            // Two calls add only one minion, placed at (-2.5, 0.5, 3).
            Run("call CEgg.SpawnMinion", "call CEgg.SpawnMinion");
            Assert.Equal(3, Minions().Length);
            Assert.Equal(new Vector3(-2.5f, 0.5f, 3), Minions()[2].transform.position);
            Run("wait 0.02");

            Minions()[0].currentHealth = 10;
            // The upgrade sets AttackMultiplier to 1.2 on every minion and heals the hurt one back
            // to 100.
            Run("call CMinionManager.BuyUpgrade");
            Assert.All(Minions(), m => Assert.Equal(1.2f, m.AttackMultiplier));
            Assert.Equal(100f, Minions()[0].currentHealth);
        }

        [Fact]
        public void SignShowsItsMessageWhileThePlayerIsInside() {
            CPlayer player = InGame();
            CSign sign = Find<CSign>();
            Assert.Equal("", sign.mes.text);
            // The message shows while the player is on the sign and clears once the player leaves.
            player.transform.position = sign.transform.position;
            Run("wait 0.04");
            Assert.Equal(sign.message, sign.mes.text);
            player.transform.position = Vector3.zero;
            Run("wait 0.04");
            Assert.Equal("", sign.mes.text);
        }

        [Fact]
        public void ReachingTheGoalFadesToWhiteAndShowsTheSummary() {
            InGame();
            // Reaching the goal enables the fade image with its red channel at 255; the summary
            // then reports two slimes found and none lost.
            Run("axis 0 1", "wait 6.2", "axis 0 0");
            Assert.True(FadeImage().enabled);
            Assert.Equal(255f, FadeImage().color.r);
            Run("wait 3.5");
            Assert.Equal("Destination Reached\n2 slimes found\nNone got lost in the wild...\n\nThanks for playing!", Summary());
        }

        [Fact]
        public void TheGameIsLostOnlyWhenNoMinionIsFoundAfterTheGraceTime() {
            CPlayer player = InGame();
            // 60 units away the minions become lost. Returning after 5 s finds one again and no
            // summary appears. Staying away 6.1 s with none found shows the loss summary, so the
            // grace time lies between the two.
            player.transform.position = new Vector3(0, 0.5f, -60);
            Run("wait 5");
            player.transform.position = Minions()[0].transform.position;
            Run("wait 5");
            Assert.Null(Summary());

            player.transform.position = new Vector3(0, 0.5f, -60);
            Run("wait 6.1");
            Assert.Equal("All minions were lost...", Summary());
        }

        /// The summary text, once the summary shows.
        private static string Summary() {
            // Null until the summary text exists.
            return Find<CGameUI>().FindInCanvas<TextMeshProUGUI>("SummaryText", false).FirstOrDefault()?.text;
        }

        [Fact]
        public void PlayAgainReloadsTheGameAndBackToMenuFadesToTheMenu() {
            InGame();
            // Play Again reloads Game within two frames, again with two minions; Back To Menu
            // loads the menu only after about 2 s of fading.
            Assert.Contains("scene Game", Run("call CGameManager.OnClickPlayAgain", "wait 0.04"));
            Assert.Equal(2, Minions().Length);
            Assert.Contains("scene Menu", Run("call CGameManager.OnClickBackToMenu", "wait 2.1"));
        }
    }
}
