/*
 * Copies Image instances. One method clones while holding a lock on the image object. The other
 * clones only when the current thread is not named "MainThread", and otherwise returns the same
 * instance.
 */
using System.Drawing;
using System.Threading;

namespace Calculation.Controls.Service
{
    public static class ExtensionsMethods
    {
        public static Image CloneImage(this Image im)
        {
            Image retVal = im;
            lock (im)
            {
                retVal = im.Clone() as Image;
            }
            return retVal;
        }
        public static Image CloneImageIfNotInMainThread(this Image im)
        {
            if (Thread.CurrentThread.Name != "MainThread")
            {
                return im.Clone() as Image;
            }
            else
                return im;
        }
    }
}
