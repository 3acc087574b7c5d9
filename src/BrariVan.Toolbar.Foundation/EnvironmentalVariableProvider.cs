/*
 * Injectable wrapper over Environment.GetEnvironmentVariable, which returns null for an unset
 * variable.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    internal class EnvironmentalVariableProvider : IEnvironmentalVariableProvider
    {
        public string GetEnvironmentVariable(string variableName)
        {
            return Environment.GetEnvironmentVariable(variableName);
        }
    }
}
