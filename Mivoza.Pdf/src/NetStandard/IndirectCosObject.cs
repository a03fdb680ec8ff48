/*
 * Holds the per-save numbering and writing state of an object written as a separate indirect PDF
 * object. Save ids tell one save pass from another: a number is handed out once per pass, and
 * ProcessObject reports only the first visit in a pass. The methods that take an object cast it to
 * SaveContext and forward to the typed members or to Save.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndirectCosObject : Core.Cos.PdfCosObject, IIndirectObject
    {
        /// <summary>
        /// Stays 0 until the first assignment.
        /// </summary>
        private long assignedNumber;
        private int numberSaveId;
        /// <summary>
        /// Kept apart from numberSaveId so that numbering and writing are tracked as separate
        /// passes.
        /// </summary>
        private int writeSaveId;
        #region properties

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public long Number
        {
            get
            {
                return this.AssignedNumber;
            }
        }

        internal long AssignedNumber
        {
            get
            {
                return assignedNumber;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// With nextNumber 7 on a new save id, this assigns 7 and returns 8. A second call in the
        /// same pass with 8 keeps 7 and returns 8 unchanged.
        /// </summary>
        internal long AssignNumber(SaveContext context, long nextNumber)
        {
            // numberSaveId starts at 0, so a context whose SaveId is 0 never assigns a number
            // here.
            if (context.SaveId != numberSaveId)
            {
                numberSaveId = context.SaveId;
                this.assignedNumber = nextNumber;
                ++nextNumber;
            }
            return nextNumber;
        }

        /// <summary>
        /// True only on the first call for a given save id; later calls in that pass give false.
        /// saveContext must be a SaveContext, or reading SaveId throws.
        /// </summary>
        public bool ProcessObject(object saveContext)
        {
            var data = saveContext as SaveContext;
            var result = writeSaveId != data.SaveId;
            writeSaveId = data.SaveId;
            return result;
        }
    
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public long AssignObjectNumber(object saveContext, long objectNumber)
        {
            return this.AssignNumber(saveContext as SaveContext, objectNumber);
        }

        /// <summary>
        /// Always overwrites the number and records the save id, whatever was assigned before in
        /// this pass. It returns objectNumber + 1; assigning to the parameter has no effect outside
        /// the method.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public long AssignObjectNumberNoCheck(object saveContext, long objectNumber)
        {
            numberSaveId = (saveContext as SaveContext).SaveId;
            assignedNumber = objectNumber;
            return objectNumber = objectNumber + 1;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Write(object saveContext, long objectNumber)
        {
            this.Save(saveContext as SaveContext, objectNumber);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void WriteNoCheck(object saveContext, long objectNumber)
        {
            this.Save(saveContext as SaveContext, objectNumber);
        }

        #endregion
    }
}
