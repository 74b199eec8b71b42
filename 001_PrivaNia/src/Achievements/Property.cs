using System.Collections.Generic;

namespace PrivaNia.Achievements
{
    /// <summary>
    /// An integer counter that counts as active when it compares to activationValue by its
    /// condition. Setting it to an active value raises OnActivate each time.
    /// </summary>
    public class Property
    {
        private readonly string name;
        private readonly int initialValue;
        private int value;

        private int activationValue;

        public event System.Action OnActivate;

        // Sistemas Automáticos de Condições de Igualdade.
        // Nesse sistema foram criadas 3 formas de se comparar o valor da propriedade
        // (isso depende da enumeração ActivationCondition - com 3 opções). O objetivo aqui
        // é ativar uma conquista sempre que essa comparação for verdadeira.
        // Dessa forma, conseguimos criar condições para liberar uma conquista baseado no que
        // queremos criar de jogo, bastando apenas ajustar a condição de igualdade da propriedade
        // para que alguma conquista seja liberada.
        public ActivationCondition ActivationCondition { get; }
        public List<string> Tags { get; }

        public string Name { get => name; }
        public int Value { 
            get => value; 
            set { 
                this.value = value;
                // The event fires on every active set, not only on the transition, so repeated
                // sets trigger repeated checks.
                if (IsActive()) OnActivate?.Invoke();
            }
        }

        public Property(string name, int initialValue, ActivationCondition condition, int activationValue, List<string> tags = null)
        {
            this.name = name;
            this.initialValue = initialValue;
            this.ActivationCondition = condition;
            this.activationValue = activationValue;
            this.Tags = tags;
            // Reset writes the field directly, so construction never raises OnActivate.
            this.Reset();
        }

        /// <summary>
        /// The comparisons are strict. For example, with ActiveIfGreaterThan and an activation
        /// value of 3, a value of 3 is not active and 4 is.
        /// </summary>
        public bool IsActive()
        {
            bool result = false;
            switch (ActivationCondition)
            {
                case ActivationCondition.ActiveIfGreaterThan:
                    result = value > activationValue;
                    break;
                case ActivationCondition.ActiveIfLessThan:
                    result = value < activationValue;
                    break;
                case ActivationCondition.ActiveIfEqualsTo:
                    result = value == activationValue;
                    break;
            }
            return result;
        }

        public void Reset()
        {
            // The field is set directly, bypassing Value, so a reset never unlocks anything.
            value = initialValue;
        }
    }
}
