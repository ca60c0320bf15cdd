// Stand-in for the Unity engine: animators driven by a host-made controller that maps bools to states.
using System.Collections.Generic;

namespace UnityEngine
{
    // The host's stand-in for an animator controller: each bool parameter leads to one state.
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<(string parameter, string state, float length)> mappings = new();

        // When boolParameter is true and stateFullName (e.g. "Base Layer.dialogOpen") is not current,
        // the animator enters that state; the state lasts length seconds. Earlier mappings win.
        public void Map(string boolParameter, string stateFullName, float length)
        {
            mappings.Add((boolParameter, stateFullName, length));
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string fullName;

        public float normalizedTime { get; }
        public float length { get; }

        internal AnimatorStateInfo(string fullName, float normalizedTime, float length)
        {
            this.fullName = fullName;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public bool IsName(string name) => (fullName ?? "") == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        private Dictionary<string, bool> bools = new();
        private string currentState = "";    // empty until a state is entered
        private float currentLength;
        private float normalizedTime;

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        // One layer only; the layer index is ignored.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(currentState, normalizedTime, currentLength);

        // Once a frame (active and enabled only): enter a newly wanted state, else advance the current one.
        internal override void OnTick()
        {
            if (runtimeAnimatorController != null)
            {
                foreach (var (parameter, state, length) in runtimeAnimatorController.mappings)
                {
                    if (GetBool(parameter) && state != currentState)
                    {
                        currentState = state;
                        currentLength = length;
                        normalizedTime = 0f;
                        return;
                    }
                }
            }
            if (currentState != "" && currentLength > 0f)
                normalizedTime += Time.unscaledDeltaTime / currentLength;
        }

        // As in Unity, a deactivated animator loses its state and parameters.
        internal override void OnDeactivated()
        {
            bools.Clear();
            currentState = "";
            normalizedTime = 0f;
        }

        // A clone gets its own parameters and starts with no state, as a new animator would.
        internal override void OnCloned()
        {
            bools = new Dictionary<string, bool>(bools);
            currentState = "";
            currentLength = 0f;
            normalizedTime = 0f;
        }
    }
}
