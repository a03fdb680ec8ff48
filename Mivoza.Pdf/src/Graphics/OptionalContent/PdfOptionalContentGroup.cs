/*
 * Wraps a single optional content group dictionary and exposes its states. DefaultState and Locked
 * are held only in this object and nothing here writes them back to the dictionary;
 * PdfOptionalContentProperties sets them while matching the group against the ON, OFF and Locked
 * arrays of the default configuration. VisibilityState, PrintState and ExportState are recomputed
 * from the dictionary's Usage entry on every read, so edits to that dictionary show up at once.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
    /// <summary>
    /// Represents optional content group.
    /// </summary>
    public class PdfOptionalContentGroup
    {
        /// <summary>
        /// The underlying dictionary. Lookups such as GetOptionalContentGroupForCosObject find a
        /// group by searching COS arrays for this exact object.
        /// </summary>
        PdfCosDictionary _cosOCG;
        PdfOptionalContentGroupDefaultState _defaultState;
        bool _locked;

        internal PdfOptionalContentGroup(PdfCosDictionary cosOCG)
        {
            _cosOCG = cosOCG;
            // Stays None until the properties loader finds the group in the ON or OFF array. A
            // group in neither array, when an ON array exists, keeps None.
            _defaultState = PdfOptionalContentGroupDefaultState.None;
        }

        internal PdfCosDictionary CosOCG
        {
            get
            {
                return _cosOCG;
            }
        }

        /// <summary>
        /// Specifies or gets current default state of the optional content group.
        /// </summary>
        public PdfOptionalContentGroupDefaultState DefaultState
        {
            get
            {
                return _defaultState;
            }
            set
            {
                _defaultState = value;
            }
        }

        /// <summary>
        /// Specifies or gets whether state of the optional content group can be changed using the user interface of the viewer application.
        /// </summary>
        public bool Locked
        {
            get
            {
                return _locked;
            }
            // Changing this does not touch the Locked array of the default configuration; only the
            // in-memory flag changes.
            set
            {
                _locked = value;
            }
        }

        /// <summary>
        /// Gets current visibility state of the optional content group.
        /// </summary>
        public PdfOptionalContentGroupVisibilityState VisibilityState
        {
            get {
                // Starts from VisibleWhenOn and changes only when Usage, its View subdictionary
                // and a ViewState of /ON or /OFF are all present. A missing step or any other
                // value keeps the default.
                var visibilityState = PdfOptionalContentGroupVisibilityState.VisibleWhenOn;
                var usage = _cosOCG[PdfNames.Usage] as PdfCosDictionary;
                if (usage != null)
                {
                    var cosView = usage[PdfNames.View] as PdfCosDictionary;
                    if (cosView != null)
                    {
                        // The value is compared as a name string with its leading slash, so /ON
                        // maps to AlwaysVisible and /OFF maps to NeverVisible.
                        string viewState = cosView.GetKeyValueAsString("/ViewState", "");
                        if (viewState == "/ON")
                            visibilityState = PdfOptionalContentGroupVisibilityState.AlwaysVisible;
                        else if (viewState == "/OFF")
                            visibilityState = PdfOptionalContentGroupVisibilityState.NeverVisible;
                    }
                }
                return visibilityState;
            }
        }

        /// <summary>
        /// Gets optional content group print state.
        /// </summary>
        public PdfOptionalContentGroupPrintState PrintState
        {
            get
            {
                // Uses the same lookup pattern as VisibilityState, going through Usage, then
                // Print, then PrintState, and falls back to PrintWhenVisible.
                PdfOptionalContentGroupPrintState printState = PdfOptionalContentGroupPrintState.PrintWhenVisible;
                PdfCosDictionary usage = _cosOCG[PdfNames.Usage] as PdfCosDictionary;
                if (usage != null)
                {
                    PdfCosDictionary cosPrint = usage[PdfNames.Print] as PdfCosDictionary;
                    if (cosPrint != null)
                    {
                        string ed = cosPrint.GetKeyValueAsString("/PrintState", "");
                        if (ed == "/ON")
                            printState = PdfOptionalContentGroupPrintState.AlwaysPrint;
                        else if (ed == "/OFF")
                            printState = PdfOptionalContentGroupPrintState.NeverPrint;
                    }
                }
                return printState;
            }
        }

        /// <summary>
        /// Gets optional content group export state.
        /// </summary>
        public PdfOptionalContentGroupExportState ExportState
        {
            get
            {
                // Goes through Usage, then Export, then ExportState; absent entries give
                // ExportWhenVisible.
                PdfOptionalContentGroupExportState exportState = PdfOptionalContentGroupExportState.ExportWhenVisible;
                PdfCosDictionary usage = _cosOCG[PdfNames.Usage] as PdfCosDictionary;
                if (usage != null)
                {
                    PdfCosDictionary cosExport = usage[PdfNames.Export] as PdfCosDictionary;
                    if (cosExport != null)
                    {
                        string ed = cosExport.GetKeyValueAsString("/ExportState", "");
                        if (ed == "/ON")
                            exportState = PdfOptionalContentGroupExportState.AlwaysExport;
                        else if (ed == "/OFF")
                            exportState = PdfOptionalContentGroupExportState.NeverExport;
                    }
                }
                return exportState;
            }
        }
    }
}
