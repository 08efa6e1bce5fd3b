using System;
using System.Reflection;
using Castle.DynamicProxy;

namespace Foundation
{
	/// <summary>
	/// Makes the run-time subclass of a concept: each abstract property returns this instance's
	/// field of the property's name.
	/// </summary>
	internal class ConceptProxy : AllMethodsHook, IInterceptor
	{
		private static readonly ConceptProxy proxy = new ConceptProxy();
		private static readonly ProxyGenerator generator = new ProxyGenerator();
		private static readonly ProxyGenerationOptions options = new ProxyGenerationOptions(proxy);

		/// <summary>
		/// A prototype passes null, and its fields are their own prototypes.
		/// </summary>
		internal static T Build<T>(T prototype) where T : Concept<T>
		{
			T concept = (T)generator.CreateClassProxy(typeof(T), options, proxy);
			foreach (PropertyInfo property in typeof(T).GetProperties())
			{
				if (!typeof(FieldBase).IsAssignableFrom(property.PropertyType) || !property.GetGetMethod().IsAbstract)
					continue;
				FieldBase field = (FieldBase)Activator.CreateInstance(property.PropertyType);
				field.Name = property.Name;
				field.Concept = concept;
				field.Prototype = prototype == null ? field : prototype.fields[property.Name];
				concept.fields[property.Name] = field;
			}
			return concept;
		}

		public override bool ShouldInterceptMethod(Type type, MethodInfo methodInfo)
		{
			return methodInfo.IsAbstract;
		}

		public void Intercept(IInvocation invocation)
		{
			ConceptBase concept = (ConceptBase)invocation.Proxy;
			string name = invocation.Method.Name.Substring(4);
			if (invocation.Method.Name.StartsWith("set_"))
				concept.fields[name] = (FieldBase)invocation.Arguments[0];
			else
				invocation.ReturnValue = concept.fields[name];
		}
	}
}
