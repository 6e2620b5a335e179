// Stand-in for the Unity engine's animation types: the Animator keeps what it is told, and the
// skinned mesh keeps its blend shape weights. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
    public class Animator : Behaviour {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        public void SetTrigger(string name) {
            triggers.Add(name);
        }
    }

    public struct AnimatorStateInfo {
    }

    public class StateMachineBehaviour : ScriptableObject {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        }
    }

    public class SkinnedMeshRenderer : Component {
        public readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) {
            blendShapeWeights[index] = value;
        }
    }
}
