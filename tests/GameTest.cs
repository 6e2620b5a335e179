using System;
using System.IO;
using System.Linq;
using GGJ21.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GGJ21.Tests {
    /// <summary>
    /// Starts the host's scenes afresh for each test and drives them with the start's commands,
    /// keeping what they print.
    /// </summary>
    public abstract class GameTest : IDisposable {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();

        protected GameTest() {
            Console.SetOut(output);
            Scenes.Setup();
        }

        public void Dispose() {
            Console.SetOut(console);
        }

        /// Runs the commands; returns what they printed.
        protected string Run(params string[] lines) {
            int start = output.GetStringBuilder().Length;
            foreach (string line in lines) {
                Program.Run(line);
            }
            return output.ToString().Substring(start);
        }

        protected string Output {
            get { return output.ToString(); }
        }

        protected static T Find<T>() where T : Component {
            return Engine.Live<T>().FirstOrDefault();
        }

        protected static T[] FindAll<T>() where T : Component {
            return Engine.Live<T>().ToArray();
        }

        /// The full-screen image of the level handler's fades.
        protected static UnityEngine.UI.Image FadeImage() {
            return FindAll<Transform>().First(t => t.name == "Image").GetComponent<UnityEngine.UI.Image>();
        }

        protected static AudioSource Source(string sound) {
            return Array.Find(CAudioManager.instance.sounds, s => s.name == sound).source;
        }

        /// The Game scene after its first two frames, the minions started; the enemy is put away unless asked for, and
        /// minions only wander off when a test lets them.
        protected static CPlayer InGame(bool withEnemy = false) {
            Engine.LoadScene("Game");
            Scenes.MinionParams.ProbabilityWander = -1;
            Find<CEnemy>().gameObject.SetActive(withEnemy);
            Engine.Step();
            Engine.Step();
            return Find<CPlayer>();
        }

        protected static CMinion[] Minions() {
            return CMinionManager.Inst.GetFoundMinions().Concat(CMinionManager.Inst.GetLostMinions()).ToArray();
        }
    }
}
