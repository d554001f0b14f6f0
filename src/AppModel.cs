/*
 * Holds process-wide state in one instance, created lazily under a lock on first access so
 * concurrent first callers share it.
 */
using System.Windows.Forms;

namespace SwitchRME
{
    class AppModel
    {
        private static readonly object lockObj = new object();
        private static AppModel instance = null;

        /// <summary>
        /// Empty means no password is stored; AuthenticationForm then accepts a fixed built-in hash
        /// instead.
        /// </summary>
        public string passHash = "";

        public static AppModel Instance
        {
            get
            {
                lock (lockObj)
                {
                    if (instance == null)
                    {
                        instance = new AppModel();
                    }
                    return instance;
                }
            }
        }
    }
}
