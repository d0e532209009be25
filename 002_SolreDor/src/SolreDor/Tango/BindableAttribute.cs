using System;

namespace SolreDor.Tango {
	public class BindableAttribute : Attribute {
		/// <summary>
		/// When true, Bindable fills the property with Activator.CreateInstance of its type in each
		/// new instance.
		/// </summary>
		public Boolean Initialize;
		/// <summary>
		/// Annotate a property so it can be used with the Tango MVVM
		/// </summary>
		public BindableAttribute() {
		}

		/// <summary>
		/// Annotate a property so it can be used with the Tango MVVM
		/// </summary>
		/// <param name="Initialize">Indicates if we should provide a default instantiation of the value. Useful for complex values.</param>
		public BindableAttribute(Boolean Initialize) {
			this.Initialize = Initialize;
		}

	}
}
