/*
 * Turns a COS action dictionary into a typed PdfAction chosen by its /S name, and exposes the
 * dictionary it wraps. The base constructor also loads the /Next chain. A single dictionary under
 * /Next is first rewritten in place as a one-element array, and that array is then wrapped in a
 * PdfActionCollection. That collection builds each entry through CreateAction, whose subclasses
 * run this same constructor, so a chain of /Next actions is built recursively, depth first.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
    /// <summary>Represents PDF action.</summary>
    public abstract class PdfAction
    {
        private PdfCosDictionary actionDictionary;
        /// <summary>
        /// Stays null when /Next is missing or is neither an array nor a dictionary.
        /// </summary>
        private PdfActionCollection nextActions;

        protected PdfAction(PdfCosDictionary cosAction)
        {
            actionDictionary = cosAction;
            var cosNext = cosAction[PdfNames.Next] as PdfCosArray;

            if (cosNext == null)
            {
                var cosNextDictionary = cosAction[PdfNames.Next] as PdfCosDictionary;
                if (cosNextDictionary != null)
                {
                    cosNext = new PdfCosArray();
                    cosNext.Add(cosNextDictionary);
                    // Storing the new array back makes the collection edit the same object the
                    // dictionary holds, not a detached copy.
                    cosAction[PdfNames.Next] = cosNext;
                }
            }

            if (cosNext != null)
            {
                nextActions = new PdfActionCollection(cosNext);
            }
        }

        public PdfCosDictionary CosAction
        {
            get { return actionDictionary; }
        }

        /// <summary>
        /// Returns null for a null dictionary and for any /S name outside these ten, including a
        /// missing /S, which reads as the empty default. Names are compared with their leading
        /// slash.
        /// </summary>
        public static PdfAction CreateAction(PdfCosDictionary cosAction)
        {
            PdfAction action = null;

            if (cosAction != null)
            {
                var actionTypeName = cosAction.GetKeyValueAsString("/S", "");

                if (actionTypeName == "/GoTo")
                {
                    action = new PdfGoToAction(cosAction);
                }
                else if (actionTypeName == "/GoToR")
                {
                    action = new PdfRemoteGoToAction(cosAction);
                }
                else if (actionTypeName == "/Launch")
                {
                    action = new PdfLaunchAction(cosAction);
                }
                else if (actionTypeName == "/URI")
                {
                    action = new PdfUriAction(cosAction);
                }
                else if (actionTypeName == "/JavaScript")
                {
                    action = new PdfJavaScriptAction(cosAction);
                }
                else if (actionTypeName == "/SubmitForm")
                {
                    action = new PdfSubmitFormAction(cosAction);
                }
                else if (actionTypeName == "/ResetForm")
                {
                    action = new PdfResetFormAction(cosAction);
                }
                else if (actionTypeName == "/Hide")
                {
                    action = new PdfHideAction(cosAction);
                }
                else if (actionTypeName == "/Named")
                {
                    action = new PdfNamedAction(cosAction);
                }
                else if (actionTypeName == "/GoTo3DView")
                {
                    action = new PdfGoTo3DViewAction(cosAction);
                }
            }

            return action;
        }
    }
}
