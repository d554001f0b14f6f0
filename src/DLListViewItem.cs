/*
 * Shows one Double link set as a list row whose image key reflects whether it runs; the
 * constructor starts it at once when its startMode is 1.
 */
using System;
using System.Windows.Forms;
using SwitchRME.Link;

namespace SwitchRME
{
    class DLListViewItem : ListViewItem
    {
        protected readonly Double mDl;
        public Double Dl
        {
            get
            {
                // Copies the row's current text into the link's label, so the label follows any
                // change to the row.
                mDl.label = Text;
                return mDl;
            }
        }
        public DLListViewItem(Double doubleLink)
            : base(doubleLink.label, 0)
        {
			ImageKey = "dlwasstopp.png";
			mDl = doubleLink;
            if (mDl.startMode == 1) StartDL();
        }

        public void StartDL() 
        {
            try
            {
                mDl.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // A failed start is reported in a message box and leaves the stopped icon in place.
            if (mDl.IsStarted) ImageKey = "dlisrunning.png";
        }
        public void StopDL() 
        {
            mDl.Stop();
            if (!mDl.IsStarted) ImageKey = "dlwasstopp.png";
        }
    }
}
