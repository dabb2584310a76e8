/*
 * Wraps a CultureInfo and compares cultures by name, ignoring case, with the invariant culture's
 * empty name matching only another empty name.
 */
using System;
using Tortabex.Deployment.Package.Objects;
using System.Globalization;

namespace Tortabex.Deployment.Package.Objects
{
    public class DeploymentCultureInfo : IEquatable<DeploymentCultureInfo>
    {
        /// <summary>
        /// One shared instance is created when the type is first used and returned by the property
        /// below.
        /// </summary>
        private static DeploymentCultureInfo _InvariantCulture = new DeploymentCultureInfo(CultureInfo.InvariantCulture);

        public static DeploymentCultureInfo InvariantCulture { get { return DeploymentCultureInfo._InvariantCulture; } }

        #region BASE PROPERTIES

        public CultureInfo WrappedCultureInfo { get; private set; }
        #endregion BASE PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// The name goes to the CultureInfo constructor, so names it does not accept fail there
        /// rather than in this class.
        /// </summary>
        public DeploymentCultureInfo(string name)
            : this(new CultureInfo(name))
        { }

        public DeploymentCultureInfo(CultureInfo culture)
        {
            if (culture == null) throw new ArgumentNullException("culture");

            this.WrappedCultureInfo = culture;
        }
        #endregion CONSTRUCTORS

        #region WRAPPED PROPERTIES

        public bool IsNeutralCulture { get { return this.WrappedCultureInfo.IsNeutralCulture; } }

        public string Name { get { return this.WrappedCultureInfo.Name; } }

        #endregion

        #region IEquatable<DeploymentCultureInfo> Members

        /// <summary>
        /// "en-US" equals "EN-us", the invariant culture equals only another culture with an empty
        /// name, and null is never equal.
        /// </summary>
        public bool Equals(DeploymentCultureInfo other)
        {
            if (other == null) return false;
            if (String.IsNullOrEmpty(this.WrappedCultureInfo.Name))
                return String.IsNullOrEmpty(other.WrappedCultureInfo.Name);
            else
                return String.Equals(this.WrappedCultureInfo.Name, other.WrappedCultureInfo.Name, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
