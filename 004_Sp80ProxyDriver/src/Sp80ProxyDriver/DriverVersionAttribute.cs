/*
 * An assembly-level attribute, allowed once per assembly, that holds one version string set in its
 * constructor and read-only from outside.
 */
using System;

namespace Sp80ProxyDriver
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    internal class DriverVersionAttribute : Attribute
    {
        private string version = null; // Must have a value assigned in constructor.

        public DriverVersionAttribute(string version)
        {
            // Because null is rejected here, Version is never null once the attribute exists.
            if (version == null) { throw new ArgumentNullException("version"); }
            Version = version;
        }

        public string Version
        {
            get { return this.version; }
            private set { this.version = value; }
        }

    } // end of class
}
