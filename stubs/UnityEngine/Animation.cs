// Stand-in for Unity's Animator and StateMachineBehaviour, written for this project. A controller is
// plain data given by the scene: per layer its states (the first is the default) and transitions.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorConditionMode { If, IfNot, Greater, Less }

    public class AnimatorState
    {
        public string name;
        public string animationEvent;   // 入った時にスクリプトへ送るイベント
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    // from が null なら Any State から。If はトリガー（消費される）か bool の true
    public class AnimatorTransition
    {
        public string[] from;
        public string to, parameter;
        public AnimatorConditionMode mode;
        public float threshold;
    }

    public class AnimatorLayer
    {
        public string name;
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
    }

    public class AnimatorController
    {
        public List<AnimatorLayer> layers = new List<AnimatorLayer>();
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public AnimatorController controller;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();
        int[] current;  // 各レイヤーの現在のステート（-1 はまだ入っていない）

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => triggers.Contains(name) || bools.GetValueOrDefault(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (controller == null || layerIndex >= controller.layers.Count) return default;
            var layer = controller.layers[layerIndex];
            var state = layer.states[current == null || current[layerIndex] < 0 ? 0 : current[layerIndex]];
            return new AnimatorStateInfo { fullPathHash = StringToHash(layer.name + "." + state.name) };
        }

        // 各レイヤーで最初に条件を満たす遷移を一つ行う
        internal void Step()
        {
            if (controller == null) return;
            current ??= Enumerable.Repeat(-1, controller.layers.Count).ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                var layer = controller.layers[i];
                if (current[i] < 0) { Enter(i, 0); continue; }
                var name = layer.states[current[i]].name;
                // Transitions have no exit time or duration here: the first one whose condition
                // holds switches the state within this Step. Unity can instead blend over a
                // transition's duration.
                var t = layer.transitions.FirstOrDefault(t => (t.from == null ? t.to != name : t.from.Contains(name)) && Holds(t));
                if (t == null) continue;
                if (t.mode == AnimatorConditionMode.If) triggers.Remove(t.parameter);
                Enter(i, layer.states.FindIndex(s => s.name == t.to));
            }
        }

        bool Holds(AnimatorTransition t) => t.mode switch
        {
            AnimatorConditionMode.If => GetBool(t.parameter),
            AnimatorConditionMode.IfNot => !GetBool(t.parameter),
            AnimatorConditionMode.Greater => GetFloat(t.parameter) > t.threshold,
            _ => GetFloat(t.parameter) < t.threshold,
        };

        void Enter(int layerIndex, int stateIndex)
        {
            current[layerIndex] = stateIndex;
            var state = controller.layers[layerIndex].states[stateIndex];
            foreach (var b in state.behaviours.Where(b => b).ToArray()) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(layerIndex), layerIndex);
            if (state.animationEvent != null) gameObject.SendMessage(state.animationEvent);
        }
    }
}
