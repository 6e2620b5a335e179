/*
 * Checks the Menu scene as GameTest sets it up: which music plays and how loud, how the start
 * commands fade out and load the Game scene, the credits panel, and the quit and credits-scene
 * commands. Most tests first run one 0.02 s frame, so the start-up sounds begin before any call is
 * made.
 */
using DalviLia.Framework.Runtime.UI;
using UnityEngine;
using Xunit;

namespace GGJ21.Tests {
    public class MenuTests : GameTest {
        [Fact]
        public void MenuPlaysTheMelodyAndStartsTheCreditsMusicMuted() {
            Run("wait 0.02");
            Assert.True(Source("Intro Melo").isPlaying);
            Assert.Equal(0.75f, Source("Intro Melo").volume);
            Assert.True(Source("Creditos").isPlaying);
            Assert.Equal(0f, Source("Creditos").volume);
        }

        [Fact]
        public void StartGameFadesOutTheMelodyAndLoadsTheGameOnceBlack() {
            // StartGame plays the intro effect at full volume. Game loads only after the fade, not
            // within 1.9 s but by 2.1 s, and by then the melody is at 0.
            Run("wait 0.02", "call CHomeScreenManager.StartGame");
            Assert.True(Source("Efecto Intro").isPlaying);
            Assert.Equal(0.75f, Source("Efecto Intro").volume);
            Assert.DoesNotContain("scene Game", Run("wait 1.9"));
            Assert.Contains("scene Game", Run("wait 0.2"));
            Assert.Equal(0f, Source("Intro Melo").volume);
        }

        [Fact]
        public void OnStartGamePlaysTheIntroEffectAndFadesToTheGame() {
            // OnStartGame goes the same way: the intro effect plays, then Game loads within 2.1 s.
            Run("wait 0.02", "call CMenu.OnStartGame");
            Assert.True(Source("Efecto Intro").isPlaying);
            Assert.Equal(0.75f, Source("Efecto Intro").volume);
            Assert.Contains("scene Game", Run("wait 2.1"));
        }

        [Fact]
        public void CreditsPanelSwapsTheListsAndCrossFadesTheMusic() {
            CCredits credits = Find<CCredits>();
            // ShowCredits hides thingsToHIde, shows thingsToShow, and crossfades Intro Melo down
            // and Creditos up within 2.1 s; HideCredits reverses all of it.
            Run("wait 0.02", "call CCredits.ShowCredits", "wait 2.1");
            Assert.False(credits.thingsToHIde[0].activeSelf);
            Assert.True(credits.thingsToShow[0].activeSelf);
            Assert.Equal(0f, Source("Intro Melo").volume);
            Assert.Equal(0.75f, Source("Creditos").volume);

            Run("call CCredits.HideCredits", "wait 2.1");
            Assert.True(credits.thingsToHIde[0].activeSelf);
            Assert.False(credits.thingsToShow[0].activeSelf);
            Assert.Equal(0.75f, Source("Intro Melo").volume);
            Assert.Equal(0f, Source("Creditos").volume);
        }

        [Fact]
        public void QuitTellsTheHostAndOpenCreditsLoadsTheCreditsScene() {
            Run("call CHomeScreenManager.Quit");
            // Quit only sets the host's flag; the program keeps running for the next command.
            Assert.True(Engine.QuitRequested);

            Run("call CHomeScreenManager.OpenCredits");
            // One step lets the Credits scene load; it has a level handler and no menu.
            Engine.Step();
            Assert.Equal("Credits", Engine.ActiveSceneName);
            Assert.NotNull(Find<CLevelHandler>());
            Assert.Null(Find<CMenu>());
        }
    }
}
