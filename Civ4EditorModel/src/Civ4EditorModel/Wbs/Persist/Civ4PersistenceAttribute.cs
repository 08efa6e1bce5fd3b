/*
 * Attribute that names either a persistence implementation type or a stored name; each constructor
 * sets only one of them, so the other stays null.
 */
using System;
using Foundation;
namespace Civ4EditorModel.Wbs.Persist
{
	public class Civ4PersistenceAttribute : PersistenceAttribute
	{
		private string name;
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		/// <summary>
		/// Plot and WorldBuilderSave use this form to point at their persistence classes.
		/// </summary>
		public Civ4PersistenceAttribute(Type impl) 
		{
			this.impl = impl;
		}
		public Civ4PersistenceAttribute(string name) 
		{
			this.name = name;
		}
		private Type impl;
		public Type Impl
		{
			get { return impl; }
			set { impl = value; }
		}
	}
}
