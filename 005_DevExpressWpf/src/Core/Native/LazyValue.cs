/*
 * Runs the loader on the first read of Value and caches the result, even a null one. If the loader
 * throws, the next read tries again.
 */
using System;

namespace DevExpress.Wpf.Core.Native {
	public class LazyValue<T> where T: class {
		T value;
		bool loaded;
		Func<T> loader;
		public LazyValue(Func<T> loader) {
			value = null;
			loaded = false;
			this.loader = loader;
		}
		public T Value {
			get {
				if(!loaded) {
					value = loader();
					loaded = true;
				}
				return value;
			}
		}
	}
}
