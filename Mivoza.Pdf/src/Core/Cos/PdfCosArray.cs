/*
 * Keeps an ordered list of PDF objects, tracks whether the array or anything nested in it has
 * changed, and writes it out in PDF array syntax. Every mutating member sets isModified.
 * IsModified combines that flag with the flags of nested dictionaries and arrays, and
 * SetModifiedDeep pushes one value down the same tree once per save id. Save writes dictionary
 * containers as indirect references using their AssignedNumber, so numbers must be assigned before
 * Save runs; every other element writes itself inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosArray : PdfCosObject
    {
        #region variables

        /// <summary>
        /// Backing list. Add, Insert and SetElement reject null, but the internal constructor and
        /// the indexer setter store what they are given.
        /// </summary>
        private List<PdfCosObject> items;

        /// <summary>
        /// Covers only this array's own edits; changes inside nested objects are picked up when
        /// IsModified is read.
        /// </summary>
        private bool isModified;
        /// <summary>
        /// Starts at 0, so a SetModifiedDeep call with saveId 0 returns at once and changes
        /// nothing.
        /// </summary>
        private int lastSaveId;
        #endregion

        #region constructors

        /// <summary>
        /// A new empty array starts marked modified through the chained constructor.
        /// </summary>
        public PdfCosArray()
            : this(new List<PdfCosObject>())
        {

        }

        /// <summary>
        /// The list is stored as is, not copied, so later changes the caller makes to it show up in
        /// this array.
        /// </summary>
        internal PdfCosArray(List<PdfCosObject> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("Items cannot be null");
            }
            this.items = items;
            isModified = true;
            base._objectType = PdfCosObjectType.Array;
        }

        /// <summary>
        /// Each double becomes a new PdfCosNumber in order. For example, {0, 0, 612, 792} gives
        /// four number elements.
        /// </summary>
        internal PdfCosArray(double[] values)
            : this()
        {
            if (values == null)
            {
                throw new ArgumentNullException("Items cannot be null");
            }
            for (int index = 0; index < values.Length; index++)
            {
                this.items.Add(new PdfCosNumber(values[index]));
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Repeating the saveId check on every nested array or dictionary stops the walk from
        /// visiting a shared child twice in one pass. It also stops a cycle from recursing without
        /// end.
        /// </summary>
        internal void SetModifiedDeep(bool modified, int saveId)
        {
            if (lastSaveId == saveId)
            {
                return;
            }
            this.isModified = modified;
            lastSaveId = saveId;
            // Only dictionaries and arrays are recursed into, because other element types carry no
            // modified flag here.
            for (int index = 0; index < items.Count; index++)
            {
                var dictionary = items[index] as PdfCosDictionary;
                if (dictionary != null)
                {
                    dictionary.SetModifiedDeep(modified, saveId);
                }
                else
                {
                    var array = items[index] as PdfCosArray;
                    if (array != null)
                    {
                        array.SetModifiedDeep(modified, saveId);
                    }
                }
            }
        }

        public void Add(PdfCosObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }
            items.Add(item);
            isModified = true;
        }

        /// <summary>
        /// List.Insert accepts index == Count as an append and throws ArgumentOutOfRangeException
        /// outside 0..Count.
        /// </summary>
        public void Insert(int index, PdfCosObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }
            items.Insert(index, item);
            isModified = true;
        }

        public void Clear()
        {
            items.Clear();
            isModified = true;
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            items.RemoveAt(index);
            isModified = true;
        }

        /// <summary>
        /// isModified is set even when obj is not in the array and nothing is removed.
        /// </summary>
        public void Remove(PdfCosObject obj)
        {
            items.Remove(obj);
            isModified = true;
        }

        public int IndexOf(PdfCosObject obj)
        {
            return items.IndexOf(obj);
        }

        internal PdfCosObject GetElement(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return items[index];
        }

        /// <summary>
        /// Out-of-range indexes throw through GetElement. An element that is not a PdfCosNumber
        /// gives 0, which looks the same as a stored zero.
        /// </summary>
        public double GetElementAsNumber(int index)
        {
            var number = GetElement(index) as PdfCosNumber;
            if (number == null)
            {
                return 0;
            }
            return number.Value;
        }

        /// <summary>
        /// The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3.
        /// </summary>
        internal int GetElementAsInt(int index)
        {
            var number = GetElement(index) as PdfCosNumber;
            if (number == null)
            {
                return 0;
            }
            return (int)number.Value;
        }

        /// <summary>
        /// Returns the element's ToString, so a nested array comes back in bracket form, not as a
        /// plain string value.
        /// </summary>
        public string GetElementAsString(int index)
        {
            PdfCosObject str = GetElement(index);
            if (str != null)
            {
                return str.ToString();
            }
            return null;
        }

        /// <summary>
        /// Replaces an element, appends one, or pads with PdfCosNull to reach the index. With
        /// Length 2 and index 4, the loop adds nulls at 2, 3 and 4, and then position 4 is
        /// overwritten, leaving Length 5. A negative index takes the first branch and throws in the
        /// indexer.
        /// </summary>
        internal void SetElement(int index, PdfCosObject item, bool option)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }
            if (index < items.Count)
            {
                this[index] = item;
                return;
            }
            if (index == items.Count)
            {
                this.Add(item);
                return;
            }
            for (int position = items.Count; position <= index; position++)
            {
                this.Add(PdfCosNull.Instance);
            }
            this[index] = item;
        }

        /// <summary>
        /// True if this array's own flag is set or any nested dictionary or array reports modified,
        /// checked recursively. The setter changes only this array's own flag, not its children.
        /// </summary>
        internal bool IsModified
        {
            get
            {
                if (isModified)
                {
                    return isModified;
                }
                for (int index = 0; index < items.Count; index++)
                {
                    var dictionary = items[index] as PdfCosDictionary;
                    if (dictionary != null)
                    {
                        if (dictionary.Type == PdfCosObjectType.Dictionary)
                        {
                            if (dictionary.IsModified)
                            {
                                return dictionary.IsModified;
                            }
                        }
                    }
                    else
                    {
                        var array = items[index] as PdfCosArray;
                        if (array != null)
                        {
                            if (array.IsModified)
                            {
                                return array.IsModified;
                            }
                        }
                    }  
                }
                return false;
            }
            set
            {
                this.isModified = value;
            }
        }

        public int Length
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// The setter rejects index == Length. Use Add or SetElement to append.
        /// </summary>
        public PdfCosObject this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return items[index];
            }
            set
            {
                if (index < 0 || index >= items.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                items[index] = value;
                isModified = true;
            }
        }

        /// <summary>
        /// Each value is truncated toward zero by the int cast, so 2.7 becomes 2.
        /// </summary>
        internal int[] ToIntArray()
        {
            var intArray = new int[items.Count];
            for (int index = 0; index < intArray.Length; index++)
            {
                var number = items[index] as PdfCosNumber;
                intArray[index] = (int)number.Value;
            }
            return intArray;
        }

        /// <summary>
        /// Elements that are not numbers are left as 0 in the result.
        /// </summary>
        internal double[] ToDoubleArray()
        {
            var numArray = new double[items.Count];
            for (int index = 0; index < numArray.Length; index++)
            {
                var number = items[index] as PdfCosNumber;
                if (number != null)
                {
                    numArray[index] = number.Value;
                }
            }
            return numArray;
        }

        /// <summary>
        /// Elements are written in order with a space after each, between brackets. The
        /// objectNumber passed in is handed unchanged to every inline element.
        /// </summary>
        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            TokenWriter.WriteText(saveContext.OutputStream, "[");
            for (int i = 0; i < this.items.Count; i++)
            {
                var dictionary = this.items[i] as PdfCosDictionaryContainer;
                if (dictionary != null)
                {
                    // A dictionary container is written as a reference of the form "N 0 R" using
                    // its AssignedNumber, never inline, even when it was loaded with another
                    // number.
                    TokenWriter.WriteIntegers(saveContext.OutputStream, new long[] { dictionary.AssignedNumber });
                    TokenWriter.WriteText(saveContext.OutputStream, "0 R ");
                }
                else
                {
                    this.items[i].Save(saveContext, objectNumber);
                    TokenWriter.WriteText(saveContext.OutputStream, " ");
                }
            }
            TokenWriter.WriteText(saveContext.OutputStream, "]");
        }

        /// <summary>
        /// Deep copy: each element is copied through its own DeepCopy. The new array starts
        /// modified.
        /// </summary>
        internal override PdfCosObject DeepCopy()
        {
            var array = new PdfCosArray();
            for (int i = 0; i < this.items.Count; i++)
            {
                array.Add(this.items[i].DeepCopy());
            }
            return array;
        }

        public override string ToString()
        {
            // InvariantCulture keeps numbers formatted the same whatever the current culture is.
            var builder = new StringBuilder();
            builder.Append("[");
            for (int i = 0; i < this.items.Count; i++)
            {
                var dictionary = this.items[i] as PdfCosDictionaryContainer;
                if (dictionary != null)
                {
                    // When AssignedNumber is 0, LoadedNumber is printed instead.
                    builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} 0 R ", (dictionary.AssignedNumber != 0L) ? dictionary.AssignedNumber : dictionary.LoadedNumber);
                }
                else
                {
                    builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} ", this.items[i].ToString());
                }
            }
            builder.Append("]");
            return builder.ToString();
        }
        #endregion
    }
}
