/*
 * Checks the pieces that span scenes or serve every scene: the audio manager singleton, audio
 * zones, the level handler's fades and the state machine manager. Each test starts from the fresh
 * Menu scene that GameTest sets up. It advances time with Run's "wait" commands, then reads back
 * source volumes, the fade image and the running state machine contexts. Waits are picked just
 * before and just after a fade's length, so each check lands clearly on one side of the moment the
 * fade ends.
 */
using System.Linq;
using DalviLia.Framework.Runtime.StateMachine;
using DalviLia.Framework.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GGJ21.Tests {
    public class AcrossScenesTests : GameTest {
        [Fact]
        public void AudioManagerSurvivesSceneLoadsAndASecondOneDestroysItself() {
            // Captured in the menu so that, once the Game scene has loaded, Assert.Same proves
            // this same manager was kept, and Assert.Single that no second one remains.
            CAudioManager first = CAudioManager.instance;
            // The 2.2 seconds cover the menu's fade to black, which the menu tests show loading
            // Game between 1.9 and 2.1 seconds.
            Run("call CMenu.OnStartGame", "wait 2.2");
            Assert.Equal("Game", Engine.ActiveSceneName);
            Assert.Same(first, CAudioManager.instance);
            Assert.Single(FindAll<CAudioManager>());
            Assert.True(Source("Intro Melo").isPlaying);
        }

        [Fact]
        public void AudioManagerPlaysStopsAndFades() {
            CAudioManager audio = CAudioManager.instance;
            // The second positional argument starts the sound playing at volume 0, while the named
            // playOneShot argument plays it at the full 0.75.
            audio.Play("Hit", true);
            Assert.True(Source("Hit").isPlaying);
            Assert.Equal(0f, Source("Hit").volume);
            audio.Play("Hit", playOneShot: true);
            Assert.Equal(0.75f, Source("Hit").volume);
            audio.Stop("Hit");
            Assert.False(Source("Hit").isPlaying);
            // An unknown name only prints a warning to the output; nothing is thrown.
            audio.Stop("Thunder");
            Assert.Contains("Warning: Sound: Thunder not found!", Output);

            // Starts River at 0 and raises it to 0.75 over 1 second along SmoothStep, which gives
            // 0.375 at the halfway mark; the 0.2–0.55 range leaves room for frame steps.
            audio.FadeIn("River", 1, Mathf.SmoothStep);
            Assert.True(Source("River").isPlaying);
            Assert.Equal(0f, Source("River").volume);
            Run("wait 0.5");
            Assert.InRange(Source("River").volume, 0.2f, 0.55f);
            Run("wait 0.6");
            Assert.Equal(0.75f, Source("River").volume);

            // FadeOut is handed to StartCoroutine to run over frames; once it ends, the source is
            // at 0 and stopped.
            audio.StartCoroutine(audio.FadeOut("River", 1, Mathf.SmoothStep));
            Run("wait 1.1");
            Assert.Equal(0f, Source("River").volume);
            Assert.False(Source("River").isPlaying);

            // FadeInSound only raises the volume: the paused source stays paused.
            audio.FadeInSound("River", 1, Mathf.SmoothStep);
            Run("wait 1.1");
            Assert.Equal(0.75f, Source("River").volume);
            Assert.False(Source("River").isPlaying);
            // Only the volume is checked after FadeOutSound; whether the source plays is left
            // open.
            audio.FadeOutSound("River", 1, Mathf.SmoothStep);
            Run("wait 1.1");
            Assert.Equal(0f, Source("River").volume);
        }

        [Fact]
        public void AudioZonePlaysOnEnterAndFadesOrStopsOnExit() {
            CPlayer player = InGame();
            // The player is moved onto the zone rather than the zone onto the player.
            CAudioFX zone = FindAll<CAudioFX>().First(fx => fx.audioName == "River");
            player.transform.position = zone.transform.position;
            // Two 0.02 s frames, enough for the zone to notice the player entering.
            Run("wait 0.04");
            Assert.True(Source("River").isPlaying);
            Assert.Equal(0.75f, Source("River").volume);

            // Leaving fades River down over about a second but keeps it playing, as the checks at
            // 0.5 and 1.1 s show.
            player.transform.position = Vector3.zero;
            Run("wait 0.5");
            Assert.InRange(Source("River").volume, 0.01f, 0.74f);
            Run("wait 0.6");
            Assert.Equal(0f, Source("River").volume);
            Assert.True(Source("River").isPlaying);

            // With this flag set, leaving stops the source at once instead of fading it.
            zone.stopInmediatelyonExit = true;
            player.transform.position = zone.transform.position;
            Run("wait 0.04");
            player.transform.position = Vector3.zero;
            Run("wait 0.04");
            Assert.False(Source("River").isPlaying);

            // The cave plays its sound as a one-shot on entry and stops it on exit.
            player.transform.position = new Vector3(-8, 0.5f, 10);
            Run("wait 0.04");
            Assert.True(Source("Cave").isPlaying);
            player.transform.position = Vector3.zero;
            Run("wait 0.04");
            Assert.False(Source("Cave").isPlaying);

            // play() starts River directly, without the player entering the zone.
            zone.play();
            Assert.True(Source("River").isPlaying);
        }

        [Fact]
        public void FadeToBlackCallsBackOnceBlackAndASecondFadeKeepsTheFirst() {
            int first = 0, second = 0;
            CLevelHandler.Inst.FadeToBlack(1, () => first++);
            // Started while the first fade runs, this one neither replaces nor shortens it: the
            // first callback fires between 0.9 and 1.1 s, and this one never fires.
            CLevelHandler.Inst.FadeToBlack(0.1f, () => second++);
            Run("wait 0.9");
            Assert.Equal(0, first);
            Run("wait 0.2");
            Assert.Equal(1, first);
            Assert.Equal(0, second);

            // Once black, the fade is over: a later fade runs its own callback alone.
            CLevelHandler.Inst.FadeToBlack(0.1f, () => second++);
            Run("wait 0.2");
            Assert.Equal(1, first);
            Assert.Equal(1, second);
        }

        [Fact]
        public void FadeFromBlackOrWhiteHidesTheImageWhenDoneOrSuspended() {
            Image image = FadeImage();
            // The image is enabled as soon as the fade starts and disabled once the 1 s fade ends.
            CLevelHandler.Inst.FadeFromBlack(1);
            Assert.True(image.enabled);
            Run("wait 1.1");
            Assert.False(image.enabled);

            CLevelHandler.Inst.FadeFromWhite(1);
            Run("wait 0.5");
            // Halfway through the 1 s fade from white, alpha is expected near 0.5.
            Assert.InRange(image.color.a, 0.4f, 0.6f);
            // Suspending ends the fade from white and hides the image at once.
            CLevelHandler.Inst.SuspendFade();
            Assert.False(image.enabled);

            // A fade to white is not suspended.
            bool white = false;
            CLevelHandler.Inst.FadeToWhite(0.5f, () => white = true);
            CLevelHandler.Inst.SuspendFade();
            Run("wait 0.6");
            Assert.True(white);
        }

        [Fact]
        public void FadeToSceneRefusesAnEmptySceneName() {
            // The empty name shows up as an exception in the output during the fade, and the Menu
            // scene stays active.
            CLevelHandler.Inst.FadeToScene("", 0.1f);
            Assert.Contains("Exception: Scene name missing when loading screen", Run("wait 0.2"));
            Assert.Equal("Menu", Engine.ActiveSceneName);
        }

        [Fact]
        public void StateMachinesRunTheirStateUntilRemoved() {
            // A win fades the summary in through the state machine.
            InGame();
            // Walking north for 6.2 s reaches the goal; 3 s later the summary is partway through
            // fading in.
            Run("axis 0 1", "wait 6.2", "axis 0 0", "wait 3");
            CanvasGroup summary = Find<CanvasGroup>();
            // Only the summary's context is running mid-fade, and it is removed once alpha reaches
            // 1.
            Assert.Single(CStateMachinesManager.Inst.Contexts);
            Assert.InRange(summary.alpha, 0.2f, 0.8f);
            Run("wait 0.8");
            Assert.Equal(1f, summary.alpha);
            Assert.Empty(CStateMachinesManager.Inst.Contexts);

            // With Duration 0.5 s, after 0.3 s the alpha has dropped from 1 to 1 - 0.3/0.5 = 0.4,
            // inside the checked 0.35–0.45.
            var context = new CStateCanvasGroup { CanvasGroup = summary, Duration = 0.5f };
            context.SetState(new CStateCanvasGroupDecreaseAlpha());
            CStateMachinesManager.Inst.AddStateMachine(context);
            // The same context is added twice yet fades only once: stepped twice per frame, alpha
            // would be about 1 - 0.6/0.5, clamped to 0, instead of 0.4.
            CStateMachinesManager.Inst.AddStateMachine(context);
            Run("wait 0.3");
            Assert.InRange(summary.alpha, 0.35f, 0.45f);
            Run("wait 0.3");
            Assert.Equal(0f, summary.alpha);
            Assert.Empty(CStateMachinesManager.Inst.Contexts);
        }
    }
}
