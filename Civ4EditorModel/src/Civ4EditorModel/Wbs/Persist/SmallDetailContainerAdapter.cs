/*
 * Saves and loads a container of child concepts, writing each child as one line that holds two
 * detail values. The line layout depends on pairStyle. Save walks the container and writes one
 * line per child, with each value turned into text by the context's converter. Load takes
 * consecutive lines that start with storedName1 and contain storedName2. For each such line it
 * builds a new child, converts and assigns both values, appends the child, and then advances the
 * context to the next line.
 */
using System;
using Foundation;
namespace Civ4EditorModel.Wbs.Persist
{
	public class SmallDetailContainerAdapter<TConcept,TChild,TDetail1,TDetail2> : Civ4PersistenceAdapter
	   where TConcept : Concept<TConcept>
	   where TChild : Concept<TChild>
	{
		private Field<TConcept,ConceptContainer<TChild>> containerField;
		private Field<TChild,TDetail1> detailField1;
		private Field<TChild,TDetail2> detailField2;
		private string storedName1;
		private string storedName2;
		private PairStyle pairStyle;
		/// <summary>
		/// Defaults to true, so the six-argument constructor keeps children whose second detail is
		/// zero.
		/// </summary>
		private bool allowZero = true;
		
		public SmallDetailContainerAdapter(Field<TConcept,ConceptContainer<TChild>> containerField, 
				Field<TChild,TDetail1> detailField1, Field<TChild,TDetail2> detailField2,
				String storedName1, String storedName2, PairStyle pairStyle) 
		{
			this.containerField = containerField;
			this.detailField1 = detailField1;
			this.detailField2 = detailField2;
			this.storedName1 = storedName1;
			this.storedName2 = storedName2;
			this.pairStyle = pairStyle;
		}

		public SmallDetailContainerAdapter(Field<TConcept,ConceptContainer<TChild>> containerField, 
				Field<TChild,TDetail1> detailField1, Field<TChild,TDetail2> detailField2,
				String storedName1, String storedName2, PairStyle pairStyle, bool allowZero) 
		{
			this.containerField = containerField;
			this.detailField1 = detailField1;
			this.detailField2 = detailField2;
			this.storedName1 = storedName1;
			this.storedName2 = storedName2;
			this.pairStyle = pairStyle;
			this.allowZero = allowZero;
		}

		
		/// <summary>
		/// GetField with the prototype field returns this concept's own container field, whose
		/// Value is then iterated.
		/// </summary>
		public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
		{
			Field<TConcept, ConceptContainer<TChild>> field = (Field<TConcept,ConceptContainer<TChild>>)concept.GetField(containerField);
			
			foreach (TChild child in field.Value)						    
			{
				Field<TChild,TDetail1> detailField1 = child.GetField<TDetail1>(this.detailField1);
				Field<TChild,TDetail2> detailField2 = child.GetField<TDetail2>(this.detailField2);
				// Only applies when allowZero is false: a child whose second detail is 0 as an int
				// produces no line.
				if (allowZero ? false : (detailField2.ValueAs<int>() == 0))
					continue;
				String data1 = saveContext.Converter.ConvertToString(detailField1.Value);
				String data2 = saveContext.Converter.ConvertToString(detailField2.Value);
				// For storedName1 "A", data1 "X", storedName2 "B" and data2 "3", embedInName
				// writes "AXB=3" and twoPairs writes "A=X, B=3".
				switch (pairStyle)
				{
					case PairStyle.embedInName:
						saveContext.Write(storedName1 + data1 + storedName2 + "=" + data2);
						break;
					case PairStyle.twoPairs:
						saveContext.Write(storedName1 + "=" + data1 + ", " + storedName2+"="+data2);
						break;					
				}
			}
		}
		
		
		/// <summary>
		/// Returns found if at least one line was consumed, otherwise unfound. The first line that
		/// does not match stays in Line for whatever reads next.
		/// </summary>
		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			Field<TConcept, ConceptContainer<TChild>> field = (Field<TConcept,ConceptContainer<TChild>>)concept.GetField(containerField);
			LoadReturnCode loadReturnCode = LoadReturnCode.unfound;
			
			while (loadContext.Line.StartsWith(storedName1) && loadContext.Line.Contains(storedName2))
			{
				loadReturnCode = LoadReturnCode.found;
				String serializedValue1 = null;
				String serializedValue2 = null;
				switch (pairStyle)
				{
					case PairStyle.embedInName:
					{
					    String[] parts = loadContext.Line.Split('=');
					    // Removes the storedName1 prefix and the storedName2 suffix from the part
					    // before '='. For example, "AXB" with names "A" and "B" gives length
					    // 3-1-1=1, which yields "X".
					    serializedValue1 = parts[0].Substring(storedName1.Length, parts[0].Length - storedName1.Length - storedName2.Length);
					    serializedValue2 = parts[1];
					    break;
					}
					case PairStyle.twoPairs:
					{
					    // Splits "A=X, B=3" into "A=X" and "B=3", then keeps the text after the
					    // first '=' in each.
					    String[] parts = loadContext.Line.Split(new String[]{", "},  StringSplitOptions.RemoveEmptyEntries);
					    serializedValue1 = parts[0].Split('=')[1];
					    serializedValue2 = parts[1].Split('=')[1];
					    break;
					}
				}
				
				// A new child is made for each line and appended, so the container keeps the order
				// of the file.
				TChild child = DefaultConcept<TChild>.NewInstance();
				
				Field<TChild,TDetail1> detailField1 = child.GetField(this.detailField1);
				Field<TChild,TDetail2> detailField2 = child.GetField(this.detailField2);

				Object value1 = loadContext.Converter.ConvertFromString(detailField1, serializedValue1, detailField1.Type);
				Object value2 = loadContext.Converter.ConvertFromString(detailField2, serializedValue2, detailField2.Type);
				
				detailField1.Assign(value1);
				detailField2.Assign(value2);
				field.Value.Add(child);
				loadContext.NextLine();
			}
			return loadReturnCode;
		}
		
	}
}
