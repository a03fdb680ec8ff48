/*
 * Wraps one outline dictionary together with its child collection, its action from /A and a
 * destination decoded from /Dest at construction. Title is read from the dictionary on each call.
 * The Parent setter writes /Parent, and assigning a destination rewrites /Dest and drops any
 * action.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf
{
    public class PdfOutlineItem
    {
        PdfCosDictionary outline;
        PdfOutlineItem parent;
        PdfOutlineItemCollection items;
        PdfAction action;
        PdfDestination destination;

        internal PdfOutlineItem(PdfCosDictionary outline)
        {
            this.items = new PdfOutlineItemCollection(this);

            this.outline = outline;

            // /A is cast to a dictionary before CreateAction, so a value of another type is passed
            // as null.
            if (outline[PdfNames.A] != null)
            {
                action = PdfAction.CreateAction(outline[PdfNames.A] as PdfCosDictionary);
            }

            // The type of the /Dest value picks the destination kind. An array starting with a
            // number, such as [0 /Fit], becomes a page-number destination, and any other array
            // becomes a direct page destination. A string or a name becomes a named destination,
            // with the name's value converted to a string. Any other type leaves the destination
            // null.
            if (outline[PdfNames.Dest] != null)
            {
                PdfCosArray destArray = outline[PdfNames.Dest] as PdfCosArray;
                if (destArray != null)
                {
                    if (destArray[0] is PdfCosNumber)
                    {
                        this.destination = new PdfPageNumberDestination(destArray);
                    }
                    else
                    {
                        this.destination = new PdfPageDirectDestination(destArray);
                    }
                }
                else
                {
                    PdfCosString str = outline[PdfNames.Dest] as PdfCosString;
                    if (str != null)
                    {
                        this.destination = new PdfNamedDestination();
                        (this.destination as PdfNamedDestination).CosName = str;
                    }
                    else
                    {
                        PdfCosName cn = outline[PdfNames.Dest] as PdfCosName;
                        if (cn != null)
                        {
                            this.destination = new PdfNamedDestination();
                            (this.destination as PdfNamedDestination).CosName = new PdfCosString(cn.Value);
                        }
                    }
                }
            }
        }

        internal PdfCosDictionary Dictionary
        {
            get
            {
                return this.outline;
            }
        }

        public string Title
        {
            get
            {
                return this.outline.GetKeyValueAsString("/Title", null); 
            }
        }

        internal PdfOutlineItem Parent
        {
            // The setter is write-only, and assigning the current parent does nothing. Otherwise
            // /Parent is set to the new parent's dictionary, or to null when detaching.
            set
            {
                if (value != this.parent)
                {
                    this.parent = value;
                    if (this.parent != null)
                        this.outline[PdfNames.Parent] = this.parent.Dictionary; 
                    else
                        this.outline[PdfNames.Parent] = null;
                }
            }
        }

        public PdfOutlineItemCollection Items
        {
            get
            {
                return this.items;
            }
        }

        public PdfAction Action
        {
            get
            {
                return this.action;
            }
        }

        public PdfDestination Destination
        {
            get
            {
                return this.destination;
            }
            set
            {
                // Assigning the same destination does nothing. Null clears /Dest and returns
                // early, leaving any /A untouched. Any other value is stored as the named
                // destination's string or as the destination's array. After that, /A and the
                // cached action are cleared, so the item carries only the destination.
                if (this.destination != value)
                {
                    this.destination = value;
                    if (this.destination == null)
                    {
                        this.outline[PdfNames.Dest] = null;
                        return;
                    }
                    else
                    {
                        PdfNamedDestination namedDestination = value as PdfNamedDestination;
                        if (namedDestination != null)
                            this.outline[PdfNames.Dest] = namedDestination.CosName;
                        else
                            this.outline[PdfNames.Dest] = this.destination.CosArray;
                    }
                    this.outline[PdfNames.A] = null;
                    this.action = null; 
                }
            }
        }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
