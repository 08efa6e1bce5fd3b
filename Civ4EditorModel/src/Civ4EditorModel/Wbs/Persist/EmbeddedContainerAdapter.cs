/*
 * Two persistence adapters for a concept's container field, both working through a save context
 * that writes text lines and a load context that exposes the current line. The first writes each
 * child as one 'name1=value1, name2=value2' line and, on load, converts one value of each matching
 * line back into a child. The second writes each child as a Begin/End block whose body comes from
 * the child type's own persistence, and on load fills the container slot by slot from consecutive
 * blocks.
 */
using System;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
    /// <summary>
    /// Handles a container whose children each take one line built from two detail fields of the
    /// child.
    /// </summary>
    public class ExtraDetailContainerAdapter<TConcept, TChild, TDetail1, TDetail2> : Civ4PersistenceAdapter
        where TConcept : Concept<TConcept>
        where TChild : Concept<TChild>
    {
        Field<TConcept, ConceptContainer<TChild>> containerField;
        Field<TChild, TDetail1> detailField1;
        Field<TChild, TDetail2> detailField2;
        string storedName1;
        string storedName2;

        /// <summary>
        /// Chooses which of the two values on a loaded line becomes the child; it starts true, so
        /// the second value is used.
        /// </summary>
        bool valueIsSecond = true;

        public ExtraDetailContainerAdapter(Field<TConcept, ConceptContainer<TChild>> containerField, Field<TChild, TDetail1> detailField1, Field<TChild, TDetail2> detailField2, string storedName1, string storedName2)
        {
            this.containerField = containerField;
            this.detailField1 = detailField1;
            this.detailField2 = detailField2;
            this.storedName1 = storedName1;
            this.storedName2 = storedName2;
        }

        public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
        {
            // Looks up this concept's own field that matches the stored field, so one adapter
            // serves every instance.
            Field<TConcept, ConceptContainer<TChild>> containerField = (Field<TConcept,ConceptContainer<TChild>>) concept.GetField(this.containerField);
            foreach (TChild child in containerField.Value)
            {
                
                Field<TChild, TDetail1> detail1 = child.GetField(detailField1);
                Field<TChild, TDetail2> detail2 = child.GetField(detailField2);

                string text1 = saveContext.Converter.ConvertToString(detail1.Value);
                string text2 = saveContext.Converter.ConvertToString(detail2.Value);

                // If the converter yields 3 and 7 for stored names X and Y, the written line is
                // 'X=3, Y=7'.
                saveContext.Write(storedName1 + "=" + text1 + ", " + storedName2 + "=" + text2);
            }
        }

        public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
        {
            Field<TConcept, ConceptContainer<TChild>> containerField = (Field<TConcept,ConceptContainer<TChild>>) concept.GetField(this.containerField);
            LoadReturnCode loadReturnCode = LoadReturnCode.unfound;

            // Consumes consecutive matching lines; the first line that doesn't match ends the loop
            // and stays current for the next adapter.
            while(loadContext.Line.StartsWith(storedName1) && loadContext.Line.Contains(storedName2)) 
            {
                loadReturnCode = LoadReturnCode.found;
                // Splitting on ', ' and then on '=' keeps the text after the first '=' of each
                // part, so 'X=3, Y=7' gives '3' and '7'.
                string[] splitStrings = loadContext.Line.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

                string s1 = splitStrings[0].Split('=')[1];
                string s2 = splitStrings[1].Split('=')[1];


                //Both values are read from the line; valueIsSecond chooses which of the two 
                //is used to set up data into the Model.
                string s = valueIsSecond ? s2 : s1;

                // The chosen text is converted straight into a child, and the converter receives
                // the container field along with it.
                TChild val = (TChild) loadContext.Converter.ConvertFromString(containerField, s, typeof(TChild));
                
                containerField.Value.Add(val);
                loadContext.NextLine();
                
            }

            return loadReturnCode;
        }
    }
    /// <summary>
    /// This class saves each child of a list between a Begin and an End line:
    /// 
    /// BeginLandmark
    ///     Color=White
    ///     Note=northbalkan3ironmine
    /// EndLandmark
    /// BeginLandmark
    ///     Color=Magenta
    ///     GroupName=Colors
    /// EndLandmark
    /// </summary>
    public class EmbeddedContainerAdapter<C, V> : Civ4PersistenceAdapter
        where C : Concept<C>
        where V : Concept<V>
    {
        

        Field<C, ConceptContainer<V>> field;
        string storedName;
        

        public EmbeddedContainerAdapter(Field<C, ConceptContainer<V>> field, string storedName)
        {
            this.field  = field;
            this.storedName = storedName;
        }
        public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
        {
            Field<C, ConceptContainer<V>> field = (Field<C,ConceptContainer<V>>) concept.GetField(this.field);
            foreach (V child in field.Value)
            {
                saveContext.Write("Begin" + storedName);
                // Raising the indent around the child's save nests its lines inside the block, as
                // in the example above.
                saveContext.Indent++;
                // Each block's body comes from the persistence registered for type V, so it holds
                // whatever lines that type's adapters write.
                Civ4Persistence<V> persistence = Civ4Persistence<V>.Instance;
                persistence.Save(saveContext, child);
                saveContext.Indent--;
                saveContext.Write("End" + storedName);
            }
        }

        public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
        {
            Field<C, ConceptContainer<V>> field = (Field<C,ConceptContainer<V>>) concept.GetField(this.field);
            LoadReturnCode retCode = LoadReturnCode.unfound;
            // Counts blocks read so far; with two children already present and three blocks,
            // blocks 0 and 1 reload those children and block 2 appends a new one.
            int index = 0;
            //while we find "Begin" followed by the stored name, e.g. "BeginLandmark".
            while (loadContext.Line == "Begin" + storedName)
            {
                // Steps past the Begin line so the child's persistence starts on the first line
                // inside the block.
                loadContext.NextLine();
                retCode = LoadReturnCode.found;
                Civ4Persistence<V> persistence = Civ4Persistence<V>.Instance;
                // The n-th block fills slot n, where a line read before may have left a
                // placeholder; the object is in the container before its own lines are read.
                if (index == field.Value.Count)
                    field.Value.Add(Foundation.DefaultConcept<V>.NewInstance());
                V val = field.Value[index++];
                persistence.Load(loadContext, val);
                // Steps past the line where the child's loading stopped, so the while test then
                // looks at the line after it.
                loadContext.NextLine();
            }

            return retCode;
        }
    }


    
}
