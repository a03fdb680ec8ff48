/*
 * Inserts and looks up integer keys in a number tree held in a COS dictionary. A root with /Nums
 * is treated as one flat array; otherwise the code follows /Kids by each node's /Limits down to a
 * leaf and then works on that leaf's /Nums. Insertion widens the limits of every node on the path.
 * Inside /Nums, each key sits at an even index with its value right after it, in ascending key
 * order.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;


namespace Mivoza.Pdf.NetStandard
{
	internal class NumberTree
	{
		#region Private fields

        private PdfCosDictionary _documentDictionary;
		#endregion

		#region Internal methods

		internal void Insert(int key, PdfCosObject pageReference)
		{
            if (_documentDictionary[PdfNames.Nums] != null)
			{
                InsertEntry(_documentDictionary[PdfNames.Nums] as PdfCosArray, key, pageReference);
			}
			else
			{
                PdfCosArray outerKids = _documentDictionary[PdfNames.Kids] as PdfCosArray;
				// Descends to the leaf that should hold the key, collecting every node passed so
				// that their limits can be widened.
				List<PdfCosDictionary> destinationTreeChain = BuildInsertionChain(outerKids, key);

				ExtendLimits(destinationTreeChain, key);

				// The last node in the chain is the leaf; it receives a /Nums array if it has
				// none.
				PdfCosDictionary destinationTree = destinationTreeChain[destinationTreeChain.Count - 1];
				PdfCosArray destinationKids = destinationTree[PdfNames.Nums] as PdfCosArray;

				if (destinationKids == null)
				{
					destinationKids = new PdfCosArray();
					destinationTree[PdfNames.Nums] = destinationKids;
				}

                InsertEntry(destinationKids, key, pageReference);
			}
		}

		internal PdfCosObject Find(int key)
		{
			PdfCosObject result = null;

            if (_documentDictionary[PdfNames.Nums] != null)
			{
                result = FindEntry(_documentDictionary[PdfNames.Nums] as PdfCosArray, key);
			}
			else
			{
                PdfCosArray innerKids = _documentDictionary[PdfNames.Kids] as PdfCosArray;
				List<PdfCosDictionary> sourceTreeChain = BuildLookupChain(innerKids, key);

				PdfCosDictionary sourceTree = sourceTreeChain[sourceTreeChain.Count - 1];
                
				if(sourceTree != null)
				{
					PdfCosArray sourceKids = sourceTree[PdfNames.Nums] as PdfCosArray;
					result = FindEntry(sourceKids, key);
				}
			}

			return result;
		}

		#endregion

		#region Private methods

		private void InsertEntry(PdfCosArray tree, int key, PdfCosObject pageReference)
		{
			int i = 0;

			// Stops at the first pair whose key is greater, so the new pair goes before it and
			// equal keys go after existing ones. For example, inserting 4 into [1,a,4,b,9,c] gives
			// [1,a,4,b,4,x,9,c].
			for (i = 0; i < tree.Length; i += 2)
			{
				if ((tree[i] as PdfCosNumber).Value > key)
				{
					break;
				}
			}

			tree.Insert(i, new PdfCosNumber(key));
			tree.Insert(i + 1, pageReference);
		}

		private PdfCosObject FindEntry(PdfCosArray tree, int key)
		{
			PdfCosObject result = null;

			for (int i = 0; i < tree.Length; i += 2)
			{
				// Returns the first matching pair's value, or null when no key matches.
				if ((tree[i] as PdfCosNumber).Value == key)
				{
					result = tree[i + 1];
					break;
				}
			}

			return result;
		}

		private List<PdfCosDictionary> BuildInsertionChain(PdfCosArray treeKids, int key)
		{
			List<PdfCosDictionary> treeChain = new List<PdfCosDictionary>();
			BuildInsertionChain(treeKids, key, treeChain);
			return treeChain;
		}

        private void BuildInsertionChain(PdfCosArray treeKids, int key, List<PdfCosDictionary> treeChain)
		{
			PdfCosDictionary tree = null;

			for (int i = 0; i < treeKids.Length; i++)
			{
				tree = null;
				PdfCosDictionary kid = treeKids[i] as PdfCosDictionary;
				PdfCosArray limits = kid[PdfNames.Limits] as PdfCosArray;

				int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
				int upperLimit = (int)(limits[1] as PdfCosNumber).Value;

                // Picks the first kid whose upper limit is at least the key. A key above every
                // range goes to the last kid. For example, with limits [1,5] and [10,20], key 7
                // picks the second kid and key 25 picks the second kid as the last one.
                if(key <= upperLimit)
                {
                    tree = kid;
                }
                else if(i == treeKids.Length - 1)
                {
                    tree = kid;
                }
				
				if (tree != null)
				{
					treeChain.Add(tree);
					PdfCosArray branchKids = tree[PdfNames.Kids] as PdfCosArray;

					if (branchKids == null)
					{
						// A kid without /Kids is a leaf, so the descent ends there.
						break;
					}

                    BuildInsertionChain(branchKids, key, treeChain);
                    return;
				}
			}
		}

        private void ExtendLimits(List<PdfCosDictionary> treeChain, int key)
		{
			for (int i = 0; i < treeChain.Count; i++)
			{
				PdfCosArray limits = treeChain[i][PdfNames.Limits] as PdfCosArray;

				int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
				int upperLimit = (int)(limits[1] as PdfCosNumber).Value;

				// Widens the limits to cover the key: inserting 7 under [10,20] changes them to
				// [7,20], and the array is flagged as modified so that it is saved.
				if (key < lowerLimit)
				{
					(limits[0] as PdfCosNumber).Value = key;
					limits.IsModified = true;
				}

				if (key > upperLimit)
				{
					(limits[1] as PdfCosNumber).Value = key;
					limits.IsModified = true;
				}
			}
		}

		private List<PdfCosDictionary> BuildLookupChain(PdfCosArray treeKids, int key)
		{
			List<PdfCosDictionary> treeChain = new List<PdfCosDictionary>();
			BuildLookupChain(treeKids, key, treeChain);
			return treeChain;
		}

        private void BuildLookupChain(PdfCosArray treeKids, int key, List<PdfCosDictionary> treeChain)
		{
			bool matchedKidFound = false;

			for (int i = 0; i < treeKids.Length; i++)
			{
				PdfCosDictionary kid = treeKids[i] as PdfCosDictionary;
				PdfCosArray limits = kid[PdfNames.Limits] as PdfCosArray;

				int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
				int upperLimit = (int)(limits[1] as PdfCosNumber).Value;

				// Only a kid whose limits contain the key is followed; unlike insertion, keys
				// outside every range are not sent to the last kid.
				if (key >= lowerLimit)
				{
					if (key <= upperLimit)
					{
						treeChain.Add(kid);
						PdfCosArray branchKids = kid[PdfNames.Kids] as PdfCosArray;

						if (branchKids != null)
						{
                            BuildLookupChain(branchKids, key, treeChain);
						}

						matchedKidFound = true;
						break;
					}
				}
			}

			if (!matchedKidFound)
			{
				// A level with no matching kid appends null, which makes Find return null for keys
				// that fall between or outside the ranges.
				treeChain.Add(null);
			}
		}
		#endregion
	}
}
