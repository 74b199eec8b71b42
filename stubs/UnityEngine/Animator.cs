// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and AnimationClip (Unity engine): the
// controller names its clips and their lengths; triggers set on the animator are recorded (no state
// machine runs, so they stay set).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;

        public AnimationClip()
        {
            name = "";
        }

        /// <summary>The clip's length in seconds.</summary>
        public float length => m_Length;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        protected RuntimeAnimatorController()
        {
            name = "";
        }

        public AnimationClip[] animationClips => (AnimationClip[])m_AnimationClips.Clone();
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private readonly HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public void SetTrigger(string name) => triggers.Add(name);

    }
}
