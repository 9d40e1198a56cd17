/*
 * Carries one named string value as a mutable name and value pair.
 */
using System;

namespace IPPLib
{
    public class IPPAttribute : IDisposable
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public IPPAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Releases nothing; it only sets both properties to null.
        /// </summary>
        public void Dispose()
        {
            Name = null;
            Value = null;
        }
    }
}
