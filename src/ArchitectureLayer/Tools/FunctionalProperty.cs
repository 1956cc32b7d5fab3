/*
 * Holds a named property value plus a flag asking for a support check; only Name can change after
 * construction.
 */
namespace HMIManager
{
    public struct FunctionalProperty
    {
        public string Name;
        public readonly object Value;
        public readonly bool CheckProperty;

        public FunctionalProperty(string propertyName, object propertyValue, bool checkIfPropertySupported)
        {
            this.Name = propertyName;
            this.Value = propertyValue;
            this.CheckProperty = checkIfPropertySupported;
        }
    }
}
