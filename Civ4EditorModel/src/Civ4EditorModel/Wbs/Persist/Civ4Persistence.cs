/*
 * Provides persistence for a line-based text format, with one shared instance per concept type
 * built on demand by reflection. Each instance holds an ordered adapter list: saving runs every
 * adapter in order, and loading offers each line to the adapters not yet finished. Loading stops
 * at a line beginning with "End" or at end of input. A "Version=11" header is written and checked
 * only when the concept is the converter object itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	public class Civ4Persistence<C> : Persistence<C, Civ4PersistenceSaveContext, Civ4PersistenceLoadContext>
		where C : Concept<C>
	{
		private static Civ4Persistence<C> instance;
		protected Civ4Persistence()
		{
			// The static field is separate for each closed generic type, so whichever instance is
			// constructed last becomes the shared one for C.
			instance = this;
		}

		private List<Civ4PersistenceAdapter> adapters = new List<Civ4PersistenceAdapter>();
		protected List<Civ4PersistenceAdapter> Adapters
		{
			get
			{
				return adapters;
			}
		}

		public static Civ4Persistence<C> Instance
		{
			get
			{
				if (instance == null)
				{
					var attribute = ReflectionUtil.GetCustomAttribute<Civ4PersistenceAttribute>(typeof(C));
					Type instanceType;
					if (attribute != null && attribute.Impl != null)
						instanceType = attribute.Impl;
					else
						instanceType = typeof(Civ4Persistence<C>);

					// Non-public constructors are accepted because this base constructor is
					// protected.
					var constructorInfo = instanceType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[0], null);
					if (constructorInfo == null)
						throw new Exception("No parameterless constructor found for " + instanceType.Name + " for concept type " + typeof(C).Name);
					instance = (Civ4Persistence<C>)constructorInfo.Invoke(null);
				}
				return instance;
			}
		}

		public void Save(string file, C concept, PersistenceTypeConverter converter)
		{
			// Writing to a ".temp" file first means the target is replaced only after a complete
			// save; if saving throws, the old file stays.
			using (Stream stream = new FileStream(file + ".temp", FileMode.Create, FileAccess.Write))
				Save(stream, concept, converter);
			File.Delete(file);
			File.Move(file + ".temp", file);
		}

		public void Save(Stream stream, C concept, PersistenceTypeConverter converter)
		{
			var context = new Civ4PersistenceSaveContext(converter);
			var sw = new StreamWriter(stream);
			context.Output = sw;

			if ((object)concept == (object)converter)
				SaveHeader(context);

			Save(context, concept, false);
			// Closing the writer flushes the buffered text and closes the underlying stream.
			sw.Close();
		}

		public override void Save(Civ4PersistenceSaveContext context, C concept)
		{
			Save(context, concept, true);
		}

		public void Save(Civ4PersistenceSaveContext context, C concept, bool renderEnclosingTags)
		{
			var sectionName = GetSectionName();

			SaveConceptDetails(context, concept);
		}

		protected virtual void SaveConceptDetails(Civ4PersistenceSaveContext context, C concept)
		{
			foreach (Civ4PersistenceAdapter adapter in adapters)
			{
				adapter.Save(context, concept);
			}
		}

		public static string GetSectionName()
		{
			var attr = ReflectionUtil.GetCustomAttribute<Civ4PersistenceAttribute>(typeof(C));
			return (attr != null && attr.Name != null) ? attr.Name : typeof(C).Name;
		}

	    private void SaveHeader(Civ4PersistenceSaveContext context)
		{
			context.Write("Version=11");
		}

		public void Load(string file, C concept, PersistenceTypeConverter converter)
		{
			// The file stream is closed by the stream overload's finally block through its reader.
			Load(new FileStream(file, FileMode.Open, FileAccess.Read), concept, converter);
		}

		public void Load(Stream stream, C concept, PersistenceTypeConverter converter)
		{
			var sr = new StreamReader(stream);
			var context = new Civ4PersistenceLoadContext(converter);
			try
			{
				context.Input = sr;

				if ((object)concept == (object)converter)
					LoadHeader(context);

				// Primes the first line, because adapters inspect context.Line rather than reading
				// input themselves.
				context.NextLine();

				Load(context, concept);
			}
			finally
			{
				context.Input.Close();
			}
		}

		public override void Load(Civ4PersistenceLoadContext context, C concept)
		{
			// A copy is used so adapters that finish can be dropped, for example a name/value
			// field is read once per load.
			var remainingAdapters = new LinkedList<Civ4PersistenceAdapter>(adapters);
			// A null line means end of input; an "End" line is left unconsumed for the enclosing
			// adapter.
			while (context.Line != null && !context.Line.StartsWith("End"))
			{
				bool nextLine = true;
				foreach (var adapter in remainingAdapters)
				{
					var code = adapter.Load(context, concept);
					if (code == LoadReturnCode.remove)
					{
						// Break follows straight away, because continuing the foreach after
						// modifying the list would throw.
						remainingAdapters.Remove(adapter);
						break;
					}
					else if (code == LoadReturnCode.found)
					{
						// Found means the adapter has already moved the context on. On remove the
						// line is consumed by the NextLine below, and a line no adapter accepts is
						// skipped.
						nextLine = false;
						break;
					}
				}

				if (nextLine)
					context.NextLine();
			}
		}

		private void LoadHeader(Civ4PersistenceLoadContext context)
		{
			// Read directly from Input before the first NextLine, so adapters never see the
			// header; Trim tolerates surrounding whitespace.
			var line = context.Input.ReadLine().Trim();
			if (line != "Version=11")
				throw new Exception("Illegal version line \"" + line + "\"");
		}
	}
}
