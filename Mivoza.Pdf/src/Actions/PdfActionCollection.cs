/*
 * Keeps a list of typed actions in step with the COS array it was read from, so adding, replacing,
 * removing or clearing entries also edits that array. Array elements that are not dictionaries are
 * skipped. A dictionary with an unrecognized /S is still added, as the null that CreateAction
 * returns for it.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Actions
{
    public class PdfActionCollection : Collection<PdfAction>
    {
        private PdfCosArray cosActions;

        internal PdfActionCollection(PdfCosArray cosActions)
        {
            this.cosActions = cosActions;
            for (var actionIndex = 0; actionIndex < cosActions.Length; actionIndex++)
            {
                var cosDictionary = cosActions[actionIndex] as PdfCosDictionary;
                if (cosDictionary != null)
                {
                    var action = PdfAction.CreateAction(cosDictionary);
                    // Calls the base method directly because these dictionaries are already in the
                    // array and need no second insert.
                    base.InsertItem(Count, action);
                }
            }
        }

        protected override void InsertItem(int index, PdfAction newAction)
        {
            base.InsertItem(index, newAction);

            // A dictionary that is already in the array is not inserted twice.
            if (cosActions.IndexOf(newAction.CosAction) == -1)
            {
                cosActions.Insert(index, newAction.CosAction);
            }
        }

        protected override void SetItem(int index, PdfAction action)
        {
            var oldAction = this[index];
            base.SetItem(index, action);
            var arrayIndex = cosActions.IndexOf(oldAction.CosAction);
            if (arrayIndex != -1)
            {
                // Inserting before removing puts the replacement at the old entry's array
                // position.
                cosActions.Insert(arrayIndex, action.CosAction);
                cosActions.Remove(oldAction.CosAction);
            }
        }

        protected override void RemoveItem(int index)
        {
            var removedAction = this[index];
            base.RemoveItem(index);
            cosActions.Remove(removedAction.CosAction);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            cosActions.Clear();
        }
    }
}
