/*
 * Builds FinalPhrases with the three fixed phrases first and the inspector-set scenario phrases
 * after them. Awake does this once, and SetPhrases rebuilds a new array on each call.
 */
using System;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class HelpPhrasesSetter : MonoBehaviour
    {
        private string[] commonPhrases = {
            "Ese lugar guardaba un secreto entre sus...",
            "En un lugar fantástico y misterioso...",
            "Todos eran muy felices en...",
        };

        [SerializeField]
        private string[] scenarioPhrases;

        public string[] FinalPhrases { get; private set; }

        private void Awake() {
            SetPhrases();
        }

        public void SetPhrases()
        {
            FinalPhrases = new string[commonPhrases.Length + scenarioPhrases.Length];
            Array.Copy(commonPhrases, FinalPhrases, commonPhrases.Length);
            // Scenario phrases start right after the common ones. With two scenario phrases, the
            // result has length 5 and they sit at indices 3 and 4.
            Array.Copy(scenarioPhrases, 0, FinalPhrases, commonPhrases.Length, scenarioPhrases.Length);
        }

    }
}
