using System;

namespace Foundation
{
	public abstract class Persistence<C, S, L>
	{
		public abstract void Save(S context, C concept);

		public abstract void Load(L context, C concept);
	}

	/// <summary>
	/// Names on a concept type the persistence that saves and loads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public abstract class PersistenceAttribute : Attribute
	{
	}

	public interface PersistenceSaveContext
	{
	}

	public interface PersistenceLoadContext
	{
	}

	public static class ReflectionUtil
	{
		public static T GetCustomAttribute<T>(Type type) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(type, typeof(T), true);
		}
	}

	public static class GenericsUtil
	{
		/// <summary>
		/// True for the type itself and for its subclasses, such as the run-time concept classes.
		/// </summary>
		public static bool IsType(Type type, Type baseType)
		{
			return baseType.IsAssignableFrom(type);
		}
	}
}
