/*
 * Holds one named destination as a dictionary together with a name object. The public constructor
 * starts with an empty dictionary container and a generated string name. The internal constructor
 * wraps a dictionary read from a document and turns its D array into a page-number or page-direct
 * destination. Setting Destination writes that destination's array into the dictionary's D entry,
 * so the wrapper and the dictionary stay in step.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
	/// <summary>
	/// Represents a PDF named destination.
	/// </summary>
    public class PdfNamedDestination : PdfDestination
    {
        private PdfCosDictionary namedDest;
        private PdfCosObject name;
        private PdfDestination destination;

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestination class.
        /// </summary>
        public PdfNamedDestination()
        {
            // The base constructor has already built a default XYZ array; it is dropped here
            // because this type keeps its data in namedDest and its D entry rather than in a
            // direct array.
            CosArray = null;
            // The name is the current tick count as a string, and it stays that way until CosName
            // is assigned.
            name = new PdfCosString(DateTime.Now.Ticks.ToString());
            namedDest = new PdfCosDictionaryContainer();
            type = PdfDestinationType.NamedDestination;
        }

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestination class.
        /// </summary>
        internal PdfNamedDestination(PdfCosDictionary dict)
        {
            CosArray = null;

            namedDest = dict;

            // When D is missing or is not an array, destination stays null.
            var dest = dict[PdfNames.D] as PdfCosArray;

            if (dest != null)
            {
                // A number in the first slot selects the page-number form; any other first element
                // selects the page-direct form.
                if (dest[0] is PdfCosNumber)
                {
                    destination = new PdfPageNumberDestination(dest);
                }
                else
                {
                    destination = new PdfPageDirectDestination(dest);
                }
            }
            type = PdfDestinationType.NamedDestination;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return namedDest;
            }
        }

        internal PdfCosObject CosName
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

		/// <summary>
		/// Gets the name of this destination.
		/// </summary>
        public string Name
        {
            get
            {
                // Only string and name objects yield text; any other object type gives an empty
                // string.
                var name = "";

                switch (this.name.Type)
                {
                    case PdfCosObjectType.String:
                        name = (this.name as PdfCosString).Value;
                        break;

                    case PdfCosObjectType.Name:
                        name = (this.name as PdfCosName).Value;
                        break;
                }

                return name;
            }
        }

		/// <summary>
		/// Gets or sets destination.
		/// </summary>
        public PdfDestination Destination
        {
            get
            {
                return destination;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Destination");
                }

                destination = value;
                // Writing the array into D makes the dictionary that the collection stores reflect
                // the new target.
                namedDest[PdfNames.D] = destination.CosArray;
            }
        }
    }
}
