/*
 * Maps an edition type to a subclass whose constructor fixes which features are available: Basic
 * turns jobs and navigation off, and Advanced turns both on. Callers read the read-only
 * SupportsJobs and SupportsNavigation properties.
 */
using System;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    #region Edition

    public abstract class Edition
    {
        protected bool _supportsJobs;
        protected bool _supportsNavigation;

        /// <summary>
        /// Any EditionType value other than Basic or Advanced throws ArgumentOutOfRangeException
        /// naming the parameter.
        /// </summary>
        public Edition Create(EditionType editionType)
        {
            switch (editionType)
            {
                case EditionType.Basic:
                    return new BasicEdition();
                case EditionType.Advanced:
                    return new AdvancedEdition();
                default:
                    throw new ArgumentOutOfRangeException(nameof(editionType));
            }
        }

        public bool SupportsJobs
        {
            get { return _supportsJobs; }
        }

        public bool SupportsNavigation
        {
            get { return _supportsNavigation; }
        }
    }

    public class BasicEdition : Edition
    {
        public BasicEdition()
        {
            _supportsJobs = false;
            _supportsNavigation = false;
        }
    }

    public class AdvancedEdition : Edition
    {
        public AdvancedEdition()
        {
            _supportsJobs = true;
            _supportsNavigation = true;
        }
    }
    #endregion
}
