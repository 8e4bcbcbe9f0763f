/*
 * Builds pages on the current WPF dispatcher rather than on a worker thread. Starting sets a flag
 * and queues an idle-priority callback. The callback calls the base build step and queues itself
 * again until stopping clears the flag.
 */
namespace DevExpress.Wpf.Printing.Native {
	using System;
	using System.Windows.Threading;
	using DevExpress.Utils;
	using DevExpress.XtraPrinting.Native;

	class DispatcherPageBuildEngine : BackgroundPageBuildEngine {
		bool active = false;
		public DispatcherPageBuildEngine(System.Windows.Forms.MethodInvoker afterBuildProc)
			: base(afterBuildProc) { }
		protected override void BuildPageInBackground() {
			BuildPage();
		}
		protected override void StartBackgroundBuild() {
			active = true;
			InvokeOnIdle();
		}
		protected override void StopBackgroundBuild() {
			active = false;
		}
		void InvokeOnIdle() {
			Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnIdle), DispatcherPriority.ApplicationIdle);
		}
		/// <summary>
		/// Clearing active only stops further queuing, so a callback that is already queued still
		/// runs once more.
		/// </summary>
		void OnIdle() {
			DoBackgroundBuild();
			if(active) {
				InvokeOnIdle();
			}
		}
	}
}
