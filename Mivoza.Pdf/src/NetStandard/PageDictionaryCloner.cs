/*
 * Makes a copy of a page dictionary that can be changed without touching the source's own entries.
 * The top-level dictionary is copied, then its Annots and Contents arrays are rebuilt as new
 * arrays. Values inside are shared, not duplicated, except direct annotation dictionaries, which
 * each get a shallow copy.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System.Collections.Generic;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	internal class PageDictionaryCloner
	{
		internal static PdfCosDictionary ClonePageDictionary(PdfCosDictionary dictionary)
		{
			// The copy must come first, because the two array helpers overwrite entries of the
			// dictionary they are given.
			dictionary = CloneDictionary(dictionary);

			CloneAnnotsArray(dictionary);

			CloneContentsArray(dictionary);

			return dictionary;
		}

		internal static PdfCosDictionary CloneDictionary(PdfCosDictionary dictionary)
		{
			// Keeps the container subtype. Entries are copied by reference, so nested objects stay
			// shared with the source.
			PdfCosDictionary newDict = dictionary is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();

			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in dictionary.Items)
			{
				newDict[pair.Key] = pair.Value;
			}

			return newDict;
		}

		internal static void CloneAnnotsArray(PdfCosDictionary dictionary)
		{
			PdfCosArray array = dictionary[PdfNames.Annots] as PdfCosArray;

			if (array != null)
			{
				PdfCosArray newArray = new PdfCosArray();

				for (int i = 0; i < array.Length; i++)
				{
					PdfCosDictionary item = array[i] as PdfCosDictionary;

					if (item != null)
					{
						item = CloneDictionary(item);

						newArray.Add(item);
					}
					else
					{
						PdfCosIndirectReference reference = array[i] as PdfCosIndirectReference;

						if (reference != null)
						{
							newArray.Add(reference);
						}
					}
				}

				dictionary[PdfNames.Annots] = newArray;
			}
		}

		internal static void CloneContentsArray(PdfCosDictionary dictionary)
		{
			PdfCosArray array = dictionary[PdfNames.Contents] as PdfCosArray;

			if (array != null)
			{
				PdfCosArray newArray = new PdfCosArray();

				for (int i = 0; i < array.Length; i++)
				{
					newArray.Add(array[i]);
				}

				dictionary[PdfNames.Contents] = newArray;
			}
		}
	}
}
