/*
 * Attribute that records a drawing condition for an Inspector field or property: the name of
 * another property to compare, how to compare it, the values to compare against and what to do
 * when the condition fails. AllowMultiple lets several conditions sit on one member. It only
 * stores these settings, which are fixed once in the constructor.
 */
using UnityEngine;

namespace PrivaNia.Common
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = true)]
    public class ConditionalDrawAttribute : PropertyAttribute
    {
        public string ComparedPropertyName { get; private set; }
        public object[] ComparedValues { get; private set; }
        public ComparisonType ComparisonType { get; private set; }
        public DisablingType DisablingType { get; private set; }

        public ConditionalDrawAttribute(string comparedPropertyName, ComparisonType comparisonType,
            DisablingType disablingType = DisablingType.DontDraw, params object[] comparedValues)
        {
            this.ComparedPropertyName = comparedPropertyName;
            this.ComparedValues = comparedValues;
            this.ComparisonType = comparisonType;
            this.DisablingType = disablingType;
        }
    }
}
