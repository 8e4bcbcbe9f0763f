// Stand-in for the DevExpress.Data and DevExpress.Utils types that 005 calls; not the real library.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.Data {
	public interface IListWrapper {
		Type WrappedListType { get; }
	}
}
namespace DevExpress.Data.Helpers {
	public static class ListDataControllerHelper {
		/// <summary>
		/// The row type of a list type: the element type of an array or of a generic list, else the
		/// type of its typed indexer; object when neither says more.
		/// </summary>
		public static Type GetRowType(Type listType, out bool isSerializable) {
			Type rowType = listType.IsArray ? listType.GetElementType()
				: listType.GetInterfaces().Concat(new[] { listType })
					.Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>))
					.Select(t => t.GetGenericArguments()[0]).FirstOrDefault()
				?? listType.GetProperties().Where(p => p.GetIndexParameters().Length == 1 && p.PropertyType != typeof(object))
					.Select(p => p.PropertyType).FirstOrDefault()
				?? typeof(object);
			isSerializable = rowType.IsSerializable;
			return rowType;
		}
	}
}
namespace DevExpress.Utils.About {
	public enum ProductKind { VeltaRaWPF }
	/// <summary>
	/// The stand-in holds no licence: every request is refused (no licence is granted), so
	/// LicenseManager.IsValid is false and Validate throws for types that name this provider.
	/// </summary>
	public abstract class DXLicenseProvider : LicenseProvider {
		protected abstract ProductKind Kind { get; }
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}
}
