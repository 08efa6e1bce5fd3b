using System;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
    /// <summary>
    /// This is used to store two fields together on one line.
    /// 
    /// For example, if you have a field named Widget which contained a string sprocket, and another 
    /// field named Milage with an int number of miles, you can Pair the Widget together with
    /// its Milage and yield:
    /// 
    /// Widget=Sprocket, Milage=15214
    /// 
    /// If allowBothZero is false and both fields have 0 values, nothing is saved on the line.
    /// </summary>
    public class PairedAdapter : Civ4PersistenceAdapter
    {
        FieldBase field1;
        FieldBase field2;
        string storedName1;
        string storedName2;

        bool allowBothZero = true;

        /// <summary>
        /// The names written to the file are taken from the fields, so renaming a field changes the
        /// saved format.
        /// </summary>
        public PairedAdapter(FieldBase field1, FieldBase field2)
        {
            this.field1 = field1;
            this.field2 = field2;

            storedName1 = field1.Name;
            storedName2 = field2.Name;
        }
        public PairedAdapter(FieldBase field1, FieldBase field2, bool allowBothZero)
        {
            this.field1 = field1;
            this.field2 = field2;

            storedName1 = field1.Name;
            storedName2 = field2.Name;
            this.allowBothZero = allowBothZero;
        }

        public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
        {
            FieldBase f1 = concept.GetField(field1);
            FieldBase f2 = concept.GetField(field2);
            // The both-zero test runs before the null test, so ValueAs<int> is reached even when a
            // value is null.
            if (!allowBothZero && f1.ValueAs<int>() == 0 && f2.ValueAs<int>() == 0)
                return;

            // A pair is written only when both values are present; a half-filled pair leaves no
            // line at all.
            if ((f1.ObjectValue == null) || (f2.ObjectValue == null))
                return;

            string o1Text = saveContext.Converter.ConvertToString(f1.ObjectValue);
            string o2Text = saveContext.Converter.ConvertToString(f2.ObjectValue);

            // The layout must match Load: first name at the start of the line and the two pairs
            // split by ", ". For example "Widget=Sprocket, Milage=15214".
            saveContext.Write(storedName1 + "=" + o1Text + ", " + storedName2 + "=" + o2Text);
        }

        public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
        {
            FieldBase f1 = concept.GetField(field1);
            FieldBase f2 = concept.GetField(field2);
            // The line has to start with the first name but need only contain the second one
            // anywhere, so a first name that prefixes another name also matches.
            if (loadContext.Line.StartsWith(storedName1) && loadContext.Line.Contains(storedName2))
            {
                string[] splitStrings = loadContext.Line.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

                // Only the text after the first '=' of each half is kept, so a value that itself
                // holds '=' or ", " is cut short.
                string s1 = splitStrings[0].Split('=')[1];
                string s2 = splitStrings[1].Split('=')[1];

                object o1 = loadContext.Converter.ConvertFromString(f1, s1, f1.Type);
                object o2 = loadContext.Converter.ConvertFromString(f2, s2, f2.Type);

                f1.ObjectValue = o1;
                f2.ObjectValue = o2;

                // remove reports that this line was used up by the pair.
                return LoadReturnCode.remove;
            }
            return LoadReturnCode.unfound;
        }
    }


}
