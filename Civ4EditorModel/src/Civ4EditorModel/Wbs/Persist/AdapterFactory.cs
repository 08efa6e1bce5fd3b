/*
 * Static factory methods that each pass their arguments unchanged to one adapter constructor and
 * return a new instance. Callers such as PlotPersistence and WorldBuilderSavePersistence use them
 * to build their adapter lists, and the generic type arguments are inferred from the field passed
 * in rather than written out. The factory holds no state, so calls can be made in any order.
 */
using System;
using System.Drawing;
using Civ4EditorModel.Persist;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	public class AdapterFactory
	{
		/// <summary>
		/// The stored name is the label the adapter writes and matches, such as "TeamReveal" for a
		/// plot's revealed teams.
		/// </summary>
		public static LineItemContainerAdapter<C,V> NewLineItemContainerAdapter<C,V>(Field<C,ConceptContainer<V>> field, String storedName) 
			where C : Concept<C>
			where V : Concept<V>
		{
			return new LineItemContainerAdapter<C,V>(field, storedName);
		}
		public static EmbeddedContainerAdapter<C,V> NewEmbeddedContainerAdapter<C,V>(Field<C,ConceptContainer<V>> field, String storedName) 
			where C : Concept<C>
			where V : Concept<V>
		{
			return new EmbeddedContainerAdapter<C,V>(field, storedName);
		}
		public static EmbeddedConceptAdapter<C,V> NewEmbeddedConceptAdapter<C,V>(Field<C,V> field, String storedName) 
			where C : Concept<C>
			where V : Concept<V>
		{
			return new EmbeddedConceptAdapter<C,V>(field, storedName);
		}
		/// <summary>
		/// This overload passes only the field; any defaults for the flag or stored name come from
		/// the NameValueAdapter constructor.
		/// </summary>
		public static NameValueAdapter NewNameValueAdapter(FieldBase field) 
		{
			return new NameValueAdapter(field);
		}
		/// <summary>
		/// The allowZero flag is handed to NameValueAdapter as is.
		/// </summary>
		public static NameValueAdapter NewNameValueAdapter(FieldBase field, bool allowZero) 
		{
			return new NameValueAdapter(field, allowZero);
		}
		public static NameValueAdapter NewNameValueAdapter(FieldBase field, string storedName) 
		{
			return new NameValueAdapter(field, storedName);
		}
		/// <summary>
		/// pairStyle chooses whether a child becomes "A" + value1 + "B=" + value2 or "A=value1,
		/// B=value2". This overload leaves the adapter's allowZero at true, so every child is
		/// written.
		/// </summary>
		public static SmallDetailContainerAdapter<TConcept,TChild,TDetail1,TDetail2> NewSmallDetailContainerAdapter
				<TConcept,TChild,TDetail1,TDetail2>(Field<TConcept,ConceptContainer<TChild>> containerField, 
				Field<TChild,TDetail1> detailField1, Field<TChild,TDetail2> detailField2,
				String storedName1, String storedName2, PairStyle pairStyle) 
			   where TConcept : Concept<TConcept>
			   where TChild : Concept<TChild>
		{
			return new SmallDetailContainerAdapter<TConcept, TChild, TDetail1, TDetail2>(containerField, detailField1, detailField2, storedName1, storedName2, pairStyle);
		}

		/// <summary>
		/// When allowZero is false, Save skips each child whose second detail reads as the integer
		/// 0.
		/// </summary>
		public static SmallDetailContainerAdapter<TConcept,TChild,TDetail1,TDetail2> NewSmallDetailContainerAdapter
				<TConcept,TChild,TDetail1,TDetail2>(Field<TConcept,ConceptContainer<TChild>> containerField, 
				Field<TChild,TDetail1> detailField1, Field<TChild,TDetail2> detailField2,
				String storedName1, String storedName2, PairStyle pairStyle, bool allowZero) 
			   where TConcept : Concept<TConcept>
			   where TChild : Concept<TChild>
		{
			return new SmallDetailContainerAdapter<TConcept, TChild, TDetail1, TDetail2>(containerField, detailField1, detailField2, storedName1, storedName2, pairStyle, allowZero);
		}

		public static ExtraDetailContainerAdapter<TConcept,TChild,TDetail1,TDetail2> NewExtraDetailContainerAdapter
				<TConcept,TChild,TDetail1,TDetail2>(Field<TConcept,ConceptContainer<TChild>> containerField, 
				Field<TChild,TDetail1> detailField1, Field<TChild,TDetail2> detailField2,
				String storedName1, String storedName2) 
			   where TConcept : Concept<TConcept>
			   where TChild : Concept<TChild>
		{
			return new ExtraDetailContainerAdapter<TConcept, TChild, TDetail1, TDetail2>(containerField, detailField1, detailField2, storedName1, storedName2);
		}
		public static StringAsContainerAdapter<C> NewStringAsContainerAdapter<C>(Field<C, String> field, String storedName) 
			where C : Concept<C>
		{
			return new StringAsContainerAdapter<C>(field, storedName);
		}
		/// <summary>
		/// Takes no stored name; the field alone is given to PointAdapter.
		/// </summary>
		public static PointAdapter<C> NewPointAdapter<C>(Field<C, Point> field) 
			where C : Concept<C>
		{
			return new PointAdapter<C>(field);
		}
		/// <summary>
		/// Plot uses this overload to store FeatureType and FeatureVariety through a single
		/// adapter.
		/// </summary>
		public static PairedAdapter NewPairedAdapter(FieldBase field1, FieldBase field2) 
		{
			return new PairedAdapter(field1, field2);
		}
		/// <summary>
		/// The allowBothZero flag goes to PairedAdapter unchanged.
		/// </summary>
		public static PairedAdapter NewPairedAdapter(FieldBase field1, FieldBase field2, bool allowBothZero) 
		{
			return new PairedAdapter(field1, field2, allowBothZero);
		}
	}
}
