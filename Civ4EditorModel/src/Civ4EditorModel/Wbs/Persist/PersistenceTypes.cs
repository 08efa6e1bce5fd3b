/*
 * Shared persistence types: adapter load results, a pair layout choice, and a field-value text
 * converter.
 */
using System;
using Foundation;
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Wbs.Persist
{
	public enum LoadReturnCode { remove, found, unfound };

	public enum PairStyle { embedInName, twoPairs };

	public interface PersistenceTypeConverter
	{
		string ConvertToString(object o);
		object ConvertFromString(FieldBase field, string s, Type destType);
	}

}
