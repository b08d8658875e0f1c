using CentralManagement.Common.Enums;

namespace CentralManagement.CommonLogic
{
    /// <summary>
    /// ComponentIdentity class holds information about the current executed module - 
    /// Its role and its name (Since installing instances can change)
    /// </summary>
    public class ComponentIdentity
    {
        #region singleton
        /// <summary>
        /// Lazily created and not locked, so two threads calling getInstance at once may each
        /// create an instance.
        /// </summary>
        private static ComponentIdentity mInstance { get; set; }
        #endregion

        #region Ctor
        public ComponentIdentity() { }
        #endregion

        #region Public methods
        /// <summary>
        /// Will return the Singleton instance of ComponentIRdentity
        /// </summary>
        public static ComponentIdentity getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new ComponentIdentity();
            }
            return mInstance;
        }
        #endregion

        #region public getters and setters

        /// <summary>
        /// Must be set before any logic that builds paths from it runs, otherwise the enum default
        /// role decides every path.
        /// </summary>
        public ComponentRolesEnum ComponentRole { get; set; }
        public string MachineName { get; set; }

        #endregion

    }
}
