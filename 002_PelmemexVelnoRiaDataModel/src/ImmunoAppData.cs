using System;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Because the class is Serializable, its two private container fields are written with it, so
    /// any container assigned to them must itself be serializable.
    /// </summary>
    [Serializable]
    class ImmunoAppData
    {
        /// <summary>
        /// Starts null and is set only through the property, so callers must assign both containers
        /// before reading them.
        /// </summary>
        private ImmunoRowsContainer  m_immunoRowsContainer = null;
        public ImmunoRowsContainer  ImmunoRowsContainer
        {
            get { return m_immunoRowsContainer; }
            set { m_immunoRowsContainer = value; }
        } 
        private ImmunoColumnsContainer m_immunoColumnsContainer = null;
        public ImmunoColumnsContainer ImmunoColumnsContainer
        {
            get { return m_immunoColumnsContainer; }
            set { m_immunoColumnsContainer = value; }
        }
    }
}
