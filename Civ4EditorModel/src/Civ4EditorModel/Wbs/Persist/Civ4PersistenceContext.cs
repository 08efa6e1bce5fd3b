/*
 * Context objects that adapters receive while saving or loading. The base class carries the type
 * converter. The save context writes tab-indented lines to a TextWriter. The load context holds
 * the current trimmed line from a TextReader, along with player and team indexes. Output or Input
 * has to be set before Write or NextLine is called.
 */
using System;
using System.IO;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	public class Civ4PersistenceContext
	{

		public Civ4PersistenceContext(PersistenceTypeConverter converter)
		{
			this.converter = converter;			
		}
		private PersistenceTypeConverter converter;
		public PersistenceTypeConverter Converter {get {return converter;}}
	}

	public class Civ4PersistenceSaveContext : Civ4PersistenceContext, PersistenceSaveContext
	{
		private String indentValue = "\t";
		public Civ4PersistenceSaveContext(PersistenceTypeConverter converter) : base(converter)
		{
			
		}
	    private TextWriter output;	
		public TextWriter Output 
		{
			get {return output;}
			set {output = value;}
		}
	    private int indent;	
		public int Indent 
		{
			get {return indent;}
			set {indent = value;}
		}
		public void Write(String line)
		{
			// Adds one tab for each indent level, so an Indent of 2 with "Plot" writes "\t\tPlot".
			for (int i = 0; i < indent; i++)
				output.Write(indentValue);
			output.WriteLine(line);
		}
		/// <summary>
		/// Produces "name=value" with no spaces around the equals sign.
		/// </summary>
		public void WriteValue(string name, string value)
		{
			Write(name+"="+value);
		}
	}
	public class Civ4PersistenceLoadContext : Civ4PersistenceContext, PersistenceLoadContext
	{
		public Civ4PersistenceLoadContext(PersistenceTypeConverter converter) 
			: base(converter)
		{
			
		}
	    private String line;	
		public String Line 
		{
			get {return line;}
			set {line = value;}
		}
	    private int playerIndex;	
		public int PlayerIndex 
		{
			get {return playerIndex;}
			set {playerIndex = value;}
		}
	    private int teamIndex;	
		public int TeamIndex 
		{
			get {return teamIndex;}
			set {teamIndex = value;}
		}
		private TextReader reader;
		public TextReader Input
		{
			get { return reader; }
			set { reader = value; }
		}
		/// <summary>
		/// Line becomes null at end of input. Trimming strips the indentation Write added, so
		/// adapters can match names at the start of Line.
		/// </summary>
		public void NextLine()
		{
			line = reader.ReadLine();
			if (line != null)
				line = line.Trim();
		}
	}

}
