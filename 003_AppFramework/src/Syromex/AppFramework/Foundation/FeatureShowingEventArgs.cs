/*
 * Event arguments carrying a window handle and a function id. The inherited Cancel flag is preset
 * by the constructor, so handlers start from the caller's chosen value and may change it.
 */
using System;
using Syromex.AppFramework.Tasks;

namespace Syromex.AppFramework.Foundation {

    public class FeatureShowingEventArgs : CancelableEventArgs, ICancelEventArgs {
        private IntPtr hwnd;
        private string functionId;

        public FeatureShowingEventArgs(IntPtr hwnd, string functionId, bool cancel) {
            this.hwnd = hwnd;
            this.functionId = functionId;
            this.Cancel = cancel;
        }

        public IntPtr Hwnd { 
            get { return hwnd; }
        }

        public string FunctionId {
            get { return functionId; }
        }
    }
}
